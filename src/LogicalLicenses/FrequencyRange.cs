/*
 * Keeps the set of frequency range option codes that are valid for the instrument's model and
 * answers which of them covers a given frequency. The constructor reads the option codes of the
 * frequency range license group and rewrites each known two-character suffix with the model's
 * prefix. It then builds a table that maps the other prefix's spelling of each code to the model's
 * spelling. FrequencyRangeProperty receives IsDefinedOption and TranslateToModelFeature as
 * delegates, so it reads this shared set and table when it is called. FindDefinedFeature in turn
 * asks that property for each code's frequency.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Agilent.SA.BaseTypes;
using Agilent.SA.InstInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.Instrument;

namespace Agilent.SA.LogicalLicenses
{
    public class FrequencyRange : LogicalLicenseBase, Agilent.SA.LogicalLicenseInterfaces.IFrequencyRangeFeatureFinder
    {
        #region Constants
        private const string NA_String = "N/A";
        private const string PREFIX_5 = "5";
        private const string PREFIX_F = "F";

        internal const string OPT_3GHZ = "03";
        internal const string OPT_4GHZ = "04";
        internal const string OPT_6GHZ = "06";
        internal const string OPT_7GHZ = "07";
        internal const string OPT_8GHZ = "08";
        internal const string OPT_13GHZ = "13";
        internal const string OPT_14GHZ = "14";
        internal const string OPT_26GHZ = "26";
        internal const string OPT_32GHZ = "32";
        internal const string OPT_40GHZ = "40";
        internal const string OPT_43GHZ = "43";
        internal const string OPT_44GHZ = "44";
        internal const string OPT_50GHZ = "50";
        internal const string OPT_85GHZ = "85";
        internal const string OPT_90GHZ = "90";
        internal const string OPT_110GHZ = "CX";

        /// <summary>
        /// These are the two-character suffixes accepted as frequency range options; a group option
        /// whose text after its first character is not listed here is ignored.
        /// </summary>
        private readonly string[] OPT_LIST =
        {
            OPT_3GHZ, OPT_4GHZ, OPT_6GHZ, OPT_7GHZ, OPT_8GHZ, OPT_13GHZ, OPT_14GHZ,
            OPT_26GHZ, OPT_32GHZ, OPT_40GHZ, OPT_43GHZ, OPT_44GHZ, OPT_50GHZ, OPT_85GHZ, OPT_90GHZ, OPT_110GHZ
        };
        private string m_freqOptionPrefix;
        #endregion

        #region Constructor
        public FrequencyRange()
        {
            Feature = "FrequencyRange";
            // The default prefix is "5"; one specific model number switches it to "F", and every
            // code stored by this class carries this prefix.
            m_freqOptionPrefix = PREFIX_5;

            if ("M9290A" == m_modelNumber)
            {
                m_freqOptionPrefix = PREFIX_F;
            }

            var sortedOptions = new SortedSet<string>(OPT_LIST);

            var featureToData = InstrumentServiceProvider.GetService<IFeatureToFeatureData>();
            Utils.AssertUtil.DebugAssert(Feature, featureToData != null, "Could not find the required IFeatureToFeatureData service");

            foreach (var feature in featureToData.GetIdsForLicenseGroup(LicenseSpecialGroupEnum.FrequencyRangeGroup))
            {
                if (feature.UsesOption)
                {
                    // Drops the first character so both spellings reduce to the same suffix; for
                    // example, "F26" and "526" both give "26".
                    var licOpt = feature.Option.Substring(1);

                    if (sortedOptions.Contains(licOpt))
                    {
                        // Re-prefixes the suffix for this model, so with prefix "5" the group
                        // option "F26" is stored as "526".
                        var modelEquivOpt = MakeOptionFromModelPrefixOpt(licOpt);
                        if (DebugSwitch.TraceInfo && (modelEquivOpt != feature.Option))
                        {
                            Trace.WriteLine(string.Format("For model {0}, changed frequency option {1} to {2}", m_modelNumber, feature.Option, modelEquivOpt), DebugSwitch.DisplayName);
                        }
                        AddToFrequencyRangeOptionCodes(modelEquivOpt);
                    }
                }
            }

            // This is the prefix the model does not use; each stored code gets an entry mapping
            // that spelling to the model's, for example "F26" to "526".
            var origPrefix = (m_freqOptionPrefix == PREFIX_5) ? PREFIX_F : PREFIX_5;
            foreach (var opt in OPT_LIST)
            {
                if (IsDefinedOption(MakeOptionFromModelPrefixOpt(opt)))
                {
                    m_optTranslationTable.Add(origPrefix + opt, m_freqOptionPrefix + opt);
                }
            }

            AddId(LicenseSpecialGroupEnum.FrequencyRangeGroup, true);
        }
        #endregion

        private string MakeOptionFromModelPrefixOpt(string opt)
        {
            return m_freqOptionPrefix + opt;
        }

        /// <summary>
        /// Skips "N/A" and any code that is already present.
        /// </summary>
        private void AddToFrequencyRangeOptionCodes(string optionCode)
        {
            if (optionCode != NA_String && !FrequencyRangeOptionCodes.Contains(optionCode))
            {
                FrequencyRangeOptionCodes.Add(optionCode);
            }
        }

        #region IFrequencyRangeFeatureFinder implementation
        /// <summary>
        /// Returns the stored code with the lowest nonzero frequency at or above freqInHz, or null
        /// if no code reaches it. For example, with codes worth 3.6, 8.4 and 26.5 GHz, a request
        /// for 5e9 yields the 8.4 GHz code. Ties keep the earlier code in sorted order because the
        /// comparison is strict. The method needs _freqRangeProperty, which is set in
        /// CreatePropertyAndEvaluator.
        /// </summary>
        public string FindDefinedFeature(double freqInHz)
        {
            string installedFeature = null;
            double bestFrequency = double.MaxValue;

            foreach (string feature in FrequencyRangeOptionCodes)
            {
                // Get the frequency for use in the rest of function
                double featureFrequency = _freqRangeProperty.GetOptionFrequency(feature);

                // Is this a license we care about?
                if ((featureFrequency != 0) && (featureFrequency >= freqInHz) && (featureFrequency < bestFrequency))
                {
                    bestFrequency = featureFrequency;
                    installedFeature = feature;
                }
            }

            return installedFeature;
        }
        #endregion

        #region ILicenseRuleChecker
        private bool IsDefinedFeature(IPhysicalLicenseInfo info)
        {
            return FrequencyRangeOptionCodes.Contains(info.FeatureData.Option);
        }

        private bool IsDefinedOption(string option)
        {
            return FrequencyRangeOptionCodes.Contains(option);
        }

        /// <summary>
        /// Returns opt unchanged when it is already a stored code, its model-prefix spelling when
        /// the table knows it, and otherwise opt as given.
        /// </summary>
        public string TranslateToModelFeature(string opt)
        {
            if (IsDefinedOption(opt))
            {
                return opt;
            }

            if (m_optTranslationTable.ContainsKey(opt))
            {
                return m_optTranslationTable[opt];
            }
            else
            {
                return opt;
            }
        }
        #endregion

        #region LogicalLicense Implementation
        protected override void DisplayTerminationWarningMessage(int seconds)
        {
            // Ignore termination warning...
            //   This licenses is tested at once to compute FrequencyRange.
        }
        /// <summary>
        /// Returning true excludes the key: keys with no option, or whose option is not a stored
        /// code as written, are dropped.
        /// </summary>
        protected override bool FilterOutLicense(IPhysLicFeatureResolvedData featureData)
        {
            if (!featureData.UsesOption)
            {
                return true;
            }

            return !IsDefinedOption(featureData.Option);
        }
        #endregion

        #region ... more ...
        protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
        {
            // Passes bound instance methods, so the property always consults this object's current
            // set and table rather than a copy.
            _freqRangeProperty = new FrequencyRangeProperty(GetType().Name, m_modelNumber, IsDefinedOption, TranslateToModelFeature);
            property = _freqRangeProperty;
            evaluator = new LogicalLicenseEvaluator<double, FrequencyRangeProperty>(_freqRangeProperty);
        }

        private readonly SortedSet<string> FrequencyRangeOptionCodes = new SortedSet<string>();
        private readonly Dictionary<string, string> m_optTranslationTable = new Dictionary<string, string>();
        private FrequencyRangeProperty _freqRangeProperty;
        #endregion
    }
}
