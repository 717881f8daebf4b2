/*
 * Computes the maximum analysis bandwidths a license grants, as an InformationBwMaximums holding
 * narrow RF, wide RF, real baseband IQ and complex baseband IQ limits in hertz. InformationBW
 * registers under the full capability group and under the "CAL" code, and creates an
 * InformationBwProperty for the instrument's model number. The property maps each physical key's
 * option code to one set of four limits. The codes for the 140 MHz and 160 MHz tiers and the "CAL"
 * limits depend on the model. Keys are merged through InformationBwMaximums.UpdateWithMaxBWs.
 */
using System;
using Agilent.SA.BaseTypes;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    public class InformationBwProperty : LogicalLicensePropertyBase<InformationBwMaximums>
    {
        #region Constructor
        public InformationBwProperty(string logLicName, string modelNumber)
                : base(logLicName, new InformationBwMaximums())
        {
            _modelNumber = modelNumber;
            
            // m9420a is the only model without 140MHz physical license
            // m9421a is the same as m9420a
            // k8920a, m8920a, and e6640/50a don't have 140MHz physical license either
            if (_modelNumber == "M9420A" || _modelNumber == "M9421A" || 
                _modelNumber == "K8920A" || _modelNumber == "M8920A" || _modelNumber == "E6640A" || _modelNumber == "E6650A")
            {
                // On these models "B1X" moves to the 160 MHz tier, so a "B1X" key grants 160e6 of
                // wide RF instead of 140e6.
                ANALYSIS_BANDWIDTH_140MHZ_OPTION_CODE = "N/A";
                ANALYSIS_BANDWIDTH_160MHZ_OPTION_CODE = "B1X";
            }
            else if (_modelNumber == "E7760A" || _modelNumber == "E7760B")
            {
                // Neither tier has a code on these models, so no key reaches the 140 MHz or 160
                // MHz branches unless its option is literally "N/A".
                ANALYSIS_BANDWIDTH_140MHZ_OPTION_CODE = "N/A";
                ANALYSIS_BANDWIDTH_160MHZ_OPTION_CODE = "N/A";
            }
            else
            {
                // On all other models, "B1X" selects 140 MHz and "B1Y" selects 160 MHz.
                ANALYSIS_BANDWIDTH_140MHZ_OPTION_CODE = "B1X";
                ANALYSIS_BANDWIDTH_160MHZ_OPTION_CODE = "B1Y";
            }

            // Gives Value a fresh object built from the default's four limits, so later updates
            // change that object and not DefaultValue.
            ResetValue();
        }
        #endregion

        #region ILogicalLicenseProperty methods
        public override InformationBwMaximums Value { get; protected set; }

        protected override void ResetValue()
        {
            Value = new InformationBwMaximums(DefaultValue.NarrowRF, DefaultValue.WideRF, DefaultValue.BbiqReal, DefaultValue.BbiqComplex);
        }

        protected override bool UpdateValue(InformationBwMaximums other)
        {
            // Hands the merge to UpdateWithMaxBWs on the current Value object and passes its
            // result back to the caller.
            return Value.UpdateWithMaxBWs(other);
        }

        public override InformationBwMaximums CopyValue(InformationBwMaximums value)
        {
            // Builds a separate object, so a copy is not affected when Value is later updated in
            // place.
            return new InformationBwMaximums(value.NarrowRF, value.WideRF, value.BbiqReal, value.BbiqComplex);
        }

        protected override InformationBwMaximums DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
        {
            IPhysicalLicenseInfo physLicInfo = LicenseHandler.GetPhysicalLicenseInfo(licenseKey);
            // These base limits are 10 MHz for narrow, wide and real IQ and 20 MHz for complex IQ;
            // they are returned when the key has no info, no option, or an option that matches no
            // branch.
            var narrowRealLimit = 10e6;
            var wideRealLimit = 10e6;
            var bbiqRealLimit = 10e6;
            var bbiqComplexLimit = 20e6;

            // A null info or a key without an option becomes the empty string, which matches none
            // of the codes below.
            var featureFromKey = physLicInfo != null && physLicInfo.FeatureData.UsesOption ? physLicInfo.FeatureData.Option : string.Empty;

            // Branches are tested in order, and the first matching code sets all four limits; for
            // example, "B85" yields narrow 25e6, wide 85e6, real IQ 40e6 and complex IQ 80e6.
            if (featureFromKey.Equals(ANALYSIS_BANDWIDTH_25MHZ_OPTION_CODE))
            {
                // Set to 25 Mhz limits
                wideRealLimit = 25e6;
                narrowRealLimit = 25e6;
                bbiqRealLimit = 25e6;
                bbiqComplexLimit = 50e6;
            }
            else if (featureFromKey.Equals(ANALYSIS_BANDWIDTH_40MHZ_OPTION_CODE))
            {
                // Set to 40 Mhz limits
                wideRealLimit = 40e6;
                narrowRealLimit = 25e6;
                bbiqRealLimit = 40e6;
                bbiqComplexLimit = 80e6;
            }
            else if (featureFromKey.Equals(ANALYSIS_BANDWIDTH_BBIQ_40MHZ_OPTION_CODE))
            {
                // Set to 40 Mhz BBIQ limits
                wideRealLimit = 40e6;
                narrowRealLimit = 25e6;
                bbiqRealLimit = 40e6;
                bbiqComplexLimit = 80e6;
            }
            else if (featureFromKey.Equals(ANALYSIS_BANDWIDTH_85MHZ_OPTION_CODE))
            {
                //Set to 85 Mhz limits
                wideRealLimit = 85e6;
                narrowRealLimit = 25e6;
                bbiqRealLimit = 40e6;
                bbiqComplexLimit = 80e6;
            }
            else if (featureFromKey.Equals(ANALYSIS_BANDWIDTH_125MHZ_OPTION_CODE))
            {
                // Set to 125 Mhz limits
                narrowRealLimit = 25e6;
                bbiqRealLimit = 40e6;
                wideRealLimit = 125e6;
                bbiqComplexLimit = 80e6;
            }
            else if (featureFromKey.Equals(ANALYSIS_BANDWIDTH_140MHZ_OPTION_CODE))
            {
                // Set to 140 Mhz limits
                narrowRealLimit = 25e6;
                bbiqRealLimit = 40e6;
                wideRealLimit = 140e6;
                bbiqComplexLimit = 80e6;
            }
            else if (featureFromKey.Equals(ANALYSIS_BANDWIDTH_160MHZ_OPTION_CODE))
            {
                // Set to 160 Mhz limits
                narrowRealLimit = 25e6;
                bbiqRealLimit = 40e6;
                wideRealLimit = 160e6;
                bbiqComplexLimit = 80e6;
            }
            else if (featureFromKey.Equals(ANALYSIS_BANDWIDTH_200MHZ_PLUS_OPTION_CODE))
            {
                // Set to 200 Mhz limits
                narrowRealLimit = 25e6;
                bbiqRealLimit = 40e6;
                // Wide RF for this code is 255e6; the other three limits match the tiers above.
                wideRealLimit = 255e6;
                bbiqComplexLimit = 80e6;
            }
            else if (featureFromKey.Equals(ANALYSIS_BANDWIDTH_500MHZ_PLUS_OPTION_CODE))
            {
                // Set to 500 Mhz limits
                narrowRealLimit = 25e6;
                bbiqRealLimit = 40e6;
                // Wide RF for this code is 510e6; the other limits stay at 25e6, 40e6 and 80e6.
                wideRealLimit = 510e6;
                bbiqComplexLimit = 80e6;
            }
            else if (featureFromKey.Equals(ANALYSIS_BANDWIDTH_1GHZ_PLUS_OPTION_CODE) || featureFromKey.Equals(ANALYSIS_BANDWIDTH_1GHZ_HPLUS_OPTION_CODE))
            {
                // Set to 1.0 GHz limits
                bbiqRealLimit = 40e6;
                narrowRealLimit = 25e6;
                wideRealLimit = 1e9;
                bbiqComplexLimit = 80e6;
            }
            else if (featureFromKey.Equals(ANALYSIS_BANDWIDTH_FULL_OPTION_CODE))
            {
                // Set to full limits
                if (_modelNumber == "E7760A" || _modelNumber == "E7760B")
                {
                    bbiqRealLimit = 2.1e9;
                    narrowRealLimit = 2.1e9;
                    wideRealLimit = 2.1e9;
                    bbiqComplexLimit = 2.1e9;
                }
                else
                {
                    narrowRealLimit = 25e6;
                    bbiqRealLimit = 40e6;
                    wideRealLimit = 1e9;
                    bbiqComplexLimit = 80e6;
                }
            }
            else if (featureFromKey.Equals(MMWAVEWIDEBAND_BANDWIDTH_FULL_OPTION_CODE))
            {
                // Set to full limits
                narrowRealLimit = 2.1e9;
                bbiqRealLimit = 2.1e9;
                wideRealLimit = 2.1e9;
                bbiqComplexLimit = 2.1e9;
            }

            // The argument order is narrow, wide, real IQ, complex IQ, matching the constructor
            // calls in ResetValue and CopyValue.
            return new InformationBwMaximums(narrowRealLimit, wideRealLimit, bbiqRealLimit, bbiqComplexLimit);
        }
        #endregion

        #region member variables
        private string _modelNumber;
        internal const string ANALYSIS_BANDWIDTH_25MHZ_OPTION_CODE     = "B25";
        internal const string ANALYSIS_BANDWIDTH_40MHZ_OPTION_CODE     = "B40";
        internal const string ANALYSIS_BANDWIDTH_BBIQ_40MHZ_OPTION_CODE = "S40";
        internal const string ANALYSIS_BANDWIDTH_85MHZ_OPTION_CODE     = "B85";
        internal const string ANALYSIS_BANDWIDTH_125MHZ_OPTION_CODE    = "B1A";
        /// <summary>
        /// These are readonly rather than const because the constructor chooses them per model.
        /// </summary>
        internal readonly string ANALYSIS_BANDWIDTH_140MHZ_OPTION_CODE;
        internal readonly string ANALYSIS_BANDWIDTH_160MHZ_OPTION_CODE;
        internal const string ANALYSIS_BANDWIDTH_200MHZ_PLUS_OPTION_CODE = "B2X";
        internal const string ANALYSIS_BANDWIDTH_500MHZ_PLUS_OPTION_CODE = "B5X";
        internal const string ANALYSIS_BANDWIDTH_1GHZ_PLUS_OPTION_CODE  = "B1G";
        internal const string ANALYSIS_BANDWIDTH_1GHZ_HPLUS_OPTION_CODE = "H1G";
        internal const string ANALYSIS_BANDWIDTH_FULL_OPTION_CODE       = "CAL";
        internal const string MMWAVEWIDEBAND_BANDWIDTH_FULL_OPTION_CODE = "RF2";
        
        #endregion
    }

    public class InformationBW : LogicalLicenseBase
    {
        public InformationBW()
        {
            Feature = "InformationBW";
            DisplayFeature = Feature;

            // This relies on Property already existing when the constructor body runs.
            Property.Reset();

            AddId(LicenseSpecialGroupEnum.FullCapabilityGroup, true);

            // Registers "CAL", the code that selects full limits in InformationBwProperty, under
            // the IqBandwidth grouping.
            AddId("CAL", GroupByEnum.IqBandwidth);
        }
        protected override void DisplayTerminationWarningMessage(int seconds)
        {
            // Ignore termination warning...
            //   This licenses is tested at once to compute MaxBW.
            return;
        }

        #region...more...
        protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
        {
            // The model number given to the property decides the 140 MHz and 160 MHz codes and the
            // "CAL" limits.
            var prop = new InformationBwProperty(GetType().Name, m_modelNumber);
            property = prop;
            evaluator = new LogicalLicenseEvaluator<InformationBwMaximums, InformationBwProperty>(prop);
        }
        #endregion
    }
}
