/*
 * Converts frequency range option codes into maximum frequencies in hertz. It uses a model number
 * and two delegates from the owning license to normalize and validate codes.
 * DetermineLicenseKeyValue feeds each physical key's option through GetOptionFrequency, and 0.0
 * stands for a key or code that grants no frequency.
 */
using System;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
namespace Agilent.SA.LogicalLicenses
{
    public class FrequencyRangeProperty : LogicalLicenseDoubleProperty
    {
        public FrequencyRangeProperty(string logLicName, string model, Func<string, bool> isDefinedOption, Func<string, string> translateToModelFeature)
            : base(logLicName, 0.0)
        {
            _model = model;
            IsDefinedOption = isDefinedOption;
            TranslateToModelFeature = translateToModelFeature;
        }

        #region ILogicalLicenseProperty methods
        // Given the supplied license, determine and return license-defined maximum value
        protected override double DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
        {
            // Keys without an option contribute 0.0, the same value as the property's default.
            var physLicInfo = LicenseHandler.GetPhysicalLicenseInfo(licenseKey);
            if (!physLicInfo.FeatureData.UsesOption)
            {
                return 0.0;
            }
            var featureFromKey = physLicInfo.FeatureData.Option;
            return GetOptionFrequency(featureFromKey);
        }

        #endregion

        /// <summary>
        /// Translates the option to the model's spelling, rejects codes that are not defined, then
        /// chooses a frequency from the code's two-character suffix. For example, on a model using
        /// prefix "5", "F26" becomes "526" and returns 26.5e9; an empty or unknown code returns
        /// 0.0.
        /// </summary>
        public double GetOptionFrequency(string option)
        {
            if (string.IsNullOrEmpty(option))
            {
                return 0.0;
            }
            // Translation runs before the defined check, so the other prefix's spelling of a
            // stored code is still accepted.
            var modelOpt = TranslateToModelFeature(option);
            if (!IsDefinedOption(modelOpt))
            {
                return 0.0;
            }

            Double optionFrequency;

            if (modelOpt.EndsWith(FrequencyRange.OPT_3GHZ))
            {
                // The three listed models get 3.0 GHz for this suffix; every other model gets 3.6
                // GHz.
                if (_model == "N9000A" || _model == "N9000B" || _model == "M9290A")
                {
                    optionFrequency = 3.0 * 1e9;
                }
                else
                {
                    optionFrequency = 3.6 * 1e9;
                }
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_4GHZ))
            {
                // The two listed models get 4.0 GHz for this suffix; every other model gets 3.9
                // GHz.
                if (_model == "E7515A" || _model == "E7515B")
                {
                    optionFrequency = 4.0 * 1e9;
                }
                else
                {
                    optionFrequency = 3.9 * 1e9;
                }
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_6GHZ))
            {
                optionFrequency = 6.0 * 1e9;
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_7GHZ))
            {
                // The same three models as the 3 GHz case get 7.5 GHz here; every other model gets
                // 7.0 GHz.
                if (_model == "N9000A" || _model == "N9000B" || _model == "M9290A")
                {
                    optionFrequency = 7.5 * 1e9;
                }
                else
                {
                    optionFrequency = 7.0 * 1e9;
                }
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_8GHZ))
            {
                optionFrequency = 8.4 * 1e9;
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_13GHZ))
            {
                optionFrequency = 13.6 * 1e9;
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_14GHZ))
            {
                optionFrequency = 14.0 * 1e9;
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_26GHZ))
            {
                optionFrequency = 26.5 * 1e9;
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_32GHZ))
            {
                optionFrequency = 32.0 * 1e9;
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_40GHZ))
            {
                optionFrequency = 40.0 * 1e9;
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_43GHZ))
            {
                optionFrequency = 43.0 * 1e9;
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_44GHZ))
            {
                optionFrequency = 44.0 * 1e9;
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_50GHZ))
            {
                optionFrequency = 50.0 * 1e9;
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_85GHZ))
            {
                optionFrequency = 85.0 * 1e9;
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_90GHZ))
            {
                optionFrequency = 90.0 * 1e9;
            }
            else if (modelOpt.EndsWith(FrequencyRange.OPT_110GHZ))
            {
                optionFrequency = 110.0 * 1e9;
            }
            else
            {
                // A defined code whose suffix is not in this chain still yields 0.0, which
                // FindDefinedFeature skips.
                return 0.0;
            }

            return optionFrequency;
        }
        #region Member variables

        private string _model;

        /// <summary>
        /// Both are supplied by the owning FrequencyRange and are called on every lookup, so
        /// results follow its current option set.
        /// </summary>
        private Func<string, string> TranslateToModelFeature;
        private Func<string, bool> IsDefinedOption;

        #endregion
    }
}
