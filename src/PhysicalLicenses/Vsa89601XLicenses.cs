/*
 * Builds a fixed catalog of VSA license features and the option codes they use, once, when the
 * type is first initialized. The static constructor adds a few entries by hand and then expands
 * each remaining option into one entry per license-type suffix through CreateOptionFeatureList.
 * Every entry is keyed by its composed feature name, so each name appears only once. The sorted
 * entries are published as an array, and their distinct option codes as a sorted set.
 */
using Agilent.SA.PhysicalLicenseInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.SA.PhysicalLicenses
{
    public static class Vsa89601XLicenses
    {
        /// <summary>
        /// VSA product line feature.
        /// </summary>
        public const string Vsa89601XBase = "89601X";

        /// <summary>
        /// Maps each license-type suffix to the text appended to an option's description. Its
        /// initializer runs before the static constructor body, so CreateOptionFeatureList can read
        /// it. Being sorted, it is walked in the order empty, FP, TP.
        /// </summary>
        internal static readonly SortedDictionary<string, string> SuffixList = new SortedDictionary<string, string>() 
        {
            { string.Empty, string.Empty },
            { "FP", " " }, // Floating
            { "TP", " (Transportable)" }
        };

        /// <summary>
        /// Meta-data on VSA features.
        /// </summary>
        public static readonly IEnumerable<InfoEntry> Vsa89601XFeatures;


        /// <summary>
        /// Holds the distinct option codes of all features in ascending order: 200, 205, 333, AYA,
        /// B7R, G01, H09, TRL.
        /// </summary>
        public static readonly IEnumerable<string> Vsa89601Options;

        static Vsa89601XLicenses()
        {
            // Keyed by Feature. The direct Add calls below throw ArgumentException on a repeated
            // key, while CreateOptionFeatureList skips one.
            SortedDictionary<string, InfoEntry> vsaFeatures = new SortedDictionary<string, InfoEntry>();

            // These hand-made entries cover only some license types, with no TP variant, and keep
            // the default UI and OS settings.
            InfoEntry info = new InfoEntry(string.Empty, "200", "VSA Application", true);
            vsaFeatures.Add(info.Feature, info);

            info  = new InfoEntry("FP", "200", "VSA Application", true);
            vsaFeatures.Add(info.Feature, info);

            info = new InfoEntry(string.Empty, "TRL", "VSA Application lite", true);
            vsaFeatures.Add(info.Feature, info);

            info = new InfoEntry(string.Empty, "G01", "VSA Application lite", true);
            vsaFeatures.Add(info.Feature, info);

            info = new InfoEntry("FP", "G01", "VSA Application lite", true);
            vsaFeatures.Add(info.Feature, info);

            // Each call adds up to three entries, one per suffix. For "333" these are 89601X-333,
            // 89601XFP-333 and 89601XTP-333.
            CreateOptionFeatureList(vsaFeatures, "205", "VSA Application lite", true, EnablesUiType.EnablesAnalyzerUi);
            CreateOptionFeatureList(vsaFeatures, "333", "VSA Option 333 (Hardware Connectivity)", true, EnablesUiType.EnablesAnalyzerUi);
            CreateOptionFeatureList(vsaFeatures, "AYA", "VSA Option AYA", false, EnablesUiType.EnablesAnalyzerUi);
            CreateOptionFeatureList(vsaFeatures, "B7R", "VSA Option B7R", false, EnablesUiType.EnablesAnalyzerUi);
            CreateOptionFeatureList(vsaFeatures, "H09", "VSA Option H09", false, EnablesUiType.EnablesAnalyzerUi);

            // ToArray copies the values in key order, so the published features are sorted by
            // feature name.
            Vsa89601XFeatures = vsaFeatures.Values.ToArray();

            // Collects each option code once, and the sorted set also puts them in order.
            SortedSet<string> options = new SortedSet<string>();
            foreach (var entry in vsaFeatures.Values)
            {
                if (!options.Contains(entry.Option))
                    options.Add(entry.Option);
            }

            Vsa89601Options = options;
        }

        private static void CreateOptionFeatureList(
            SortedDictionary<string, InfoEntry> vsaFeatures,
            string option,
            string desc,
            bool isBaseOption,
            EnablesUiType enablesUI = EnablesUiType.EnablesNoUi, 
            PhysicalLicenseOS requiredOS = PhysicalLicenseOS.All)
        {
            // Yields one variant per license type. The key sets the feature-name prefix and the
            // value is appended to the description, so "VSA Option AYA" becomes "VSA Option AYA
            // (Transportable)" for TP.
            foreach (var licType in SuffixList)
            {
                InfoEntry info = new InfoEntry(licType.Key, option, desc + licType.Value, isBaseOption, enablesUI, requiredOS);
                // A feature already present, such as one added by hand, is kept, and this variant
                // is dropped instead of throwing.
                if (!vsaFeatures.ContainsKey(info.Feature))
                {
                    vsaFeatures.Add(info.Feature, info);
                }
            }
        }


        public class InfoEntry : IComparable<InfoEntry>
        {
            public InfoEntry(
                string licType,
                string option,
                string desc,
                bool isBaseOption,
                EnablesUiType enablesUI = EnablesUiType.EnablesNoUi,
                PhysicalLicenseOS requiredOS = PhysicalLicenseOS.All)
            {
                // Composes base, license type, a dash and the option. An empty type with "TRL"
                // gives 89601X-TRL, and "FP" with "AYA" gives 89601XFP-AYA.
                this.Feature = Vsa89601XBase + licType + "-" + option;
                this.LicenseType = licType;
                this.Option = option;
                this.Description = desc;
                this.IsBaseOption = isBaseOption;
                this.EnablesUI = enablesUI;
                this.RequiredOS = requiredOS;
            }

            public string Description
            {
                get;
                private set;
            }

            /// <summary>
            /// The full license name, e.g. 89601XFP-AYA
            /// </summary>
            public string Feature
            {
                get;
                private set;
            }

            /// <summary>
            /// Whether this option is displayed when a user presses the System/Help key
            /// requires "Option Number" setting to be "Always On"
            /// </summary>
            public bool IsBaseOption
            {
                get;
                private set;
            }

            public string Option
            {
                get;
                private set;
            }

            public string LicenseType
            {
                get;
                private set;
            }

            public HwAccessAllowedType EnablesHwAccess
            {
                get;
                private set;
            }

            public EnablesUiType EnablesUI
            {
                get;
                private set;
            }

            public PhysicalLicenseOS RequiredOS
            {
                get;
                private set;
            }

            /// <summary>
            /// Orders by feature name alone, with the same default string comparison the catalog's
            /// sorted dictionary uses.
            /// </summary>
            public int CompareTo(InfoEntry other)
            {
                return this.Feature.CompareTo(other.Feature);
            }

            public override string ToString()
            {
                // For example, "89601XTP-AYA - VSA Option AYA (Transportable)".
                return string.Format("{0} - {1}", Feature, Description);
            }
        }
    }
}
