using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;


namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Logical license for which FPGA image may load: sweep from FS2, EMC from its application, and
    /// the TDS loader from TDS.
    /// </summary>
    public class FpgaCapabilities : LogicalLicenseBase
    {     
        internal const string EMC_ApplicationNumber = "6141";
        internal const string FS2_OPTION_CODE = "FS2";


        internal const string TDS_OPTION_CODE = "TDS";


        public FpgaCapabilities()
        {
            Feature = "FpgaCapabilities";
            DisplayFeature = Feature;
            
            // FS2 is accepted only through the hardware-supports-measurement group, filtered to
            // that option.
            AddId(LicenseSpecialGroupEnum.HardwareSupportsMeasurement, new SpecialGroupAcceptOptSubsetFilter(LicenseSpecialGroupEnum.HardwareSupportsMeasurement, FS2_OPTION_CODE), true);

            AddApplicationId(EMC_ApplicationNumber, "A", null);

            //FF2 TDS
            AddId(TDS_OPTION_CODE, GroupByEnum.Option);
        }

        /// <summary>
        /// Read property accessor for reading whether FPGA has sweep loaded.
        /// This property is linked back to a dependant physical license, FS2.
        /// </summary>
        public bool FpgaSweepLicensed
        {
            get
            {
                return IsSet(FpgaLicensedFeatures.SweepFpgaImage);
            }
        }

        /// <summary>
        /// Read property accessor for reading whether FPGA has TDS loaded.
        /// This property is linked back to a dependant physical license, FF2.
        /// </summary>
        public bool FpgaTdsLicensed
        {
            // Requires both the EMC and TDS loader flags, not either one.
            get { return IsSet(FpgaLicensedFeatures.EmcFpgaImage | FpgaLicensedFeatures.FF2_TDS_LoaderFPGAImage); }
        }

        /// <summary>
        /// Determine if all FPGA image flags are set in the FPGA Capabilities Property, which indicates a conflict
        /// </summary>
        public bool FpgaLicenseConflict
        {
            get {
                // Reports a conflict only when all three image flags are set together; any two
                // alone do not count.
                return IsSet(FpgaLicensedFeatures.SweepFpgaImage |
                    FpgaLicensedFeatures.EmcFpgaImage | FpgaLicensedFeatures.FF2_TDS_LoaderFPGAImage);
            }
        }

        /// <summary>
        /// Returns whether a the provided fpga feature flag has been set in the FPGA Capabilites property
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool IsSet(FpgaLicensedFeatures value)
        {
            return _fpgaCapProperty.IsLicensed(value);
        }

        /// <summary>
        /// A method to be overridden where the specific instance of the license must instantiate and set a
        /// property to indicate a license such as bandwidth values, security values -- really anything that can be
        /// represented in a string
        /// </summary>
        /// <param name="property"></param>
        /// <param name="evaluator"></param>
        protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
        {
            // IsSet and the properties above depend on this field, so they are valid only after
            // this method has run.
            _fpgaCapProperty = new FpgaCapabilitiesProperty(GetType().Name);
            property = _fpgaCapProperty;
            evaluator = new LogicalLicenseEvaluator<FpgaLicensedFeatures, FpgaCapabilitiesProperty>(_fpgaCapProperty);
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}, Conflict={2}",
                Feature, Property,
                FpgaLicenseConflict ? "Y": "N");
        }
        private FpgaCapabilitiesProperty _fpgaCapProperty;
    }
}
