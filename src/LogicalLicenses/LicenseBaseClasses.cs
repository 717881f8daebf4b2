using System;
using System.Collections.Generic;
using System.Diagnostics;

using Agilent.SA.InstInterfaces;

// for licensing
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.Types;

namespace Agilent.SA.LogicalLicenses
{
    public abstract class RevenueRecognitionLicenseBase : Agilent.SA.LogicalLicenses.LogicalLicenseBase
    {
        /// <summary>
        /// The position of a character in this string is its option level, so index 10 is "A".
        /// </summary>
        protected const string OptionLevelProgression = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        protected List<FilterOutEntry> m_filterOutOptions = null;

        /// <summary>
        /// Method is called by derived classes to set up the list FilterOutEntrys based on the m_requiredOptionLevel member which must 
        /// be set in the constructor.
        /// </summary>
        protected abstract void ConstructFilterOutList();

        protected int m_requiredOptionLevel = -1;

        public RevenueRecognitionLicenseBase(string licenseName, string licenseDescription, int requiredOptionLevel)
        {
            Feature = licenseName;
            DisplayFeature = licenseDescription;
            m_requiredOptionLevel = requiredOptionLevel;
        }

        /// <summary>
        /// Method called by candidate licenses identified by the prefix directly below the Essential code 
        /// of this license to determine if the license is de-contrainted (well above) the required revenue
        /// recognition level.
        /// </summary>
        protected override bool FilterOutLicense(IPhysLicFeatureResolvedData featureData)
        {
            // The list is built once, on first use, because derived constructors set
            // m_requiredOptionLevel before this can run. Later changes to the level are not
            // reflected.
            if (m_filterOutOptions == null)
            {
                m_filterOutOptions = new List<FilterOutEntry>();
                ConstructFilterOutList();
            }

            foreach (FilterOutEntry filterOut in m_filterOutOptions)
            {
                if (filterOut.Matches(featureData))
                {
                    if (DebugSwitch.TraceVerbose) Trace.WriteLine(string.Format("{0}.FilterOutLicense({1}) filtering out licenses earlier than x9060A-{2} for {3}", GetType().Name, featureData.Feature, m_requiredOptionLevel, this.DisplayFeature), DebugSwitch.DisplayName);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Entry describing licenses which should be "filtered out" and not
        /// be considered when checking the state.  ie: "unlimited A series EFW should not allow any F series licenses to be entitled.  
        /// EFW is Essential_A_option_level_FW3.4_and_below.xml and entitles license S9059A-701, and F series is S9059A-F20
        /// Derived classes define these and base class only needs to track the state.
        /// </summary>
        protected class FilterOutEntry
        {
            public const string Wildcard = "*";

            /// <summary>
            /// Constructor for Filter Out entries.  The caller can specify individual fields about this license such as generation and tier;
            /// however be careful to just specify the fields that are important for the check. ex: only tier for U9060A
            /// </summary>
            public FilterOutEntry(string tier, string prefix = "*", string baseId = "*", string generation = "*")
            {
                Tier = tier;
                // Null or empty arguments become the wildcard so that Matches treats them as "any
                // value" rather than requiring an empty field.
                Prefix = string.IsNullOrEmpty(prefix) ? Wildcard : prefix;
                BaseId  = string.IsNullOrEmpty(baseId) ? Wildcard :  baseId;
                Generation = string.IsNullOrEmpty(generation) ? Wildcard : generation;
                // Example: tier "3" with prefix "N", base "9060" and generation "A" gives ID
                // "N9060A-3". With every optional field left at the default, it gives "***-3".
                ID = Prefix + BaseId + Generation + "-" + Tier;
                // Entries with a wildcard base id are grouped by tier instead.
                LicenseGroupId = BaseId == Wildcard ? Tier : BaseId;
            }

            public string BaseId { get; private set; }
            public string Generation { get; private set; }
            public string ID { get; private set; }
            public string LicenseGroupId { get; private set;}
            public LicenseSpecialGroupEnum LicenseSpecialGroup { get { return default(LicenseSpecialGroupEnum); } }
            public string Option { get { return Wildcard; } }
            public string Prefix { get; private set; }
            public string Tier { get; private set; }

            public bool PrefixIsDynamic { get { return Prefix == Wildcard; } }
            public bool UsesGeneration { get { return Generation != Wildcard; } }
            public bool UsesOption { get { return false; } }
            public bool UsesPrefix { get { return Prefix != Wildcard; } }
            public bool UsesStandardOptions { get { return false; } }
            public bool UsesTier { get { return true; } }

            public string Summary { get { return string.Format("Prefix={0}, BaseId={1}, Gen={2}, Tier={3}", Prefix, BaseId, Generation, Tier); } }

            public int CompareTo(FilterOutEntry other)
            {
                return this.ID.CompareTo(other.ID);
            }

            public override string ToString()
            {
                return ID;
            }

            internal bool Matches(IPhysLicFeatureResolvedData featureData)
            {
                // Tier is always compared; prefix, base id and generation are checked only when
                // they are not the wildcard. All comparisons ignore case.
                if (!this.Tier.Equals(featureData.Tier, StringComparison.InvariantCultureIgnoreCase))
                    return false;
                else if (this.UsesPrefix && !this.Prefix.Equals(featureData.Prefix, StringComparison.InvariantCultureIgnoreCase))
                    return false;
                else if (this.BaseId != Wildcard && !this.BaseId.Equals(featureData.BaseId, StringComparison.InvariantCultureIgnoreCase))
                    return false;
                else if (this.UsesGeneration && !this.Generation.Equals(featureData.Generation, StringComparison.InvariantCultureIgnoreCase))
                    return false;
                return true;
            }
        }
    }

    public abstract class RevenueRecognitionLicenseN9060ABase : RevenueRecognitionLicenseBase
    {
        public RevenueRecognitionLicenseN9060ABase(string licenseName, string licenseDescription, int requiredOptionLevel)
            : base(licenseName, licenseDescription, requiredOptionLevel)
        {
            // Must run before UpdateId so that the id reflects the added essential firmware
            // models.
            AddEssentialFwModels('A');  // will split model numbers by pound and add each model to list
            UpdateId();
        }

        protected override void ConstructFilterOutList()
        {
            // A negative required level, including the field's default of -1, leaves the filter
            // list empty, so no license is filtered out.
            if (m_requiredOptionLevel >= 0)
            {
                // unlimited A series EFW should not allow any F series licenses to be entitled
                // EFW is Essential_A_option_level_FW3.4_and_below.xml and entitles license S9059A-701
                // F20 which is what we're protecting from is S9059A-F20
                for (int index = 1; index < m_requiredOptionLevel; index++)
                {
                    // Only the single digits "1" to "9" are ever filtered; levels that map to
                    // letters past "9" in OptionLevelProgression produce no entries even when
                    // m_requiredOptionLevel is larger.
                    if (index > 9) break;
                    // Each entry matches only licenses with prefix "N", the EssentialFw9060Base
                    // base id and generation "A", plus the given tier.
                    m_filterOutOptions.Add(new FilterOutEntry(OptionLevelProgression[index].ToString(), "N", EssentialFw9060Base, "A"));
                }
            }
        }

        protected bool IsUnlimitedEssentialFwLicense(IPhysicalLicenseInfo license)
        {
            bool microwaveMatch = false;

            // This license was unconstrained so just allow it to be usable even if there would be a FW rev conflict.
            if (license.EnhancementLevel == int.MaxValue)
            {
                // If the license tier is a wildcard, and the old license had no upgrade options, then it is so unconstrained
                // it must be treated like essential.  This can happen if we add 711 as a valid option to an analyzer that does not have it.
                microwaveMatch = true;
            }

            // For PXA, MXA and EXA one way, but it's rare so we'll treat MXG like a PXA here and not look for the model number.
            else if (license.EnhancementLevel <= 0)
            {
                // Upper-casing makes the StartsWith checks below independent of how the feature
                // name is cased.
                string feature = license.Feature.ToUpperInvariant();

                // Each prefix-gated branch requires both that the model uses that prefix and that
                // the feature names the matching model family. The first match wins.
                if (PhysLicNamingConventions.ModelUsesPrefix("M") && feature.StartsWith(EssentialFwM90XA))  // 90x0A Microwave
                    microwaveMatch = true;
                else if (PhysLicNamingConventions.ModelUsesPrefix("T") && feature.StartsWith(EssentialFwUXM))  // 90x0B
                    microwaveMatch = true;
                else if (PhysLicNamingConventions.ModelUsesPrefix("U") && feature.StartsWith("U9060A"))  // UXA
                    microwaveMatch = true;
                else if (PhysLicNamingConventions.ModelUsesPrefix("V") && feature.StartsWith("V9060B"))  // VXA
                    microwaveMatch = true;      
                else if (PhysLicNamingConventions.ModelUsesPrefix("V") && feature.StartsWith("V9060A"))  // PXA uses Essential FW A license
                    microwaveMatch = true;
                // Next 2 only  apply of active model number has been set to role over to B or C,  which should never happen.
                else if (feature.Substring(1).StartsWith("9060B"))  // PXA=>XXA rolling forward to 90x0B and listening to Essential FW B or C
                    microwaveMatch = true;
                else if (feature.Substring(1).StartsWith("9060C"))  // PXA=>XXA rolling forward to 90x0C and listening to Essential FW C
                    microwaveMatch = true;
            }
            if (DebugSwitch.TraceVerbose)
                Trace.WriteLine(string.Format("{0}.IsUnlimitedEssentialFwLicense({1}) on model {2} returning {3}", GetType().Name, license.Feature, m_modelNumber, microwaveMatch), DebugSwitch.DisplayName);
            return microwaveMatch;
        }

    }

    public interface IPhysLicenseSearchFilter
    {
        /// <summary>
        /// Is the search filter usable by the visa driver.
        /// </summary>
        bool CanBeId { get; }

        /// <summary>
        /// Returns the human readable name of this filter.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Is the desired physical license supported.
        /// </summary>
        /// <param name="phyLicense"></param>
        /// <returns></returns>
        bool PassesFilter(IPhysicalLicense phyLicense);

        /// <summary>
        /// Method returns true if the template that identifies this license supports the license.
        /// </summary>
        /// <param name="phyLicData">Objet that provides template information.  var phyLicData = license.GetTemplateData();</param>
        bool PassesFilter(IPhysLicFeatureTemplateData phyLicData);
    }
}
