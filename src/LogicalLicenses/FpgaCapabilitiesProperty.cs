using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Flags property for the FPGA images; values from several keys are OR-combined, so more than
    /// one image flag can be set at once.
    /// </summary>
    public class FpgaCapabilitiesProperty : LogicalLicenseFlagsProperty<FpgaLicensedFeatures>
    {
        public FpgaCapabilitiesProperty(string logLicName)
            : base(logLicName, FpgaLicensedFeatures.None)
        {
        }

        /// <summary>
        /// For the FPGA license, we want to clear the flag in the input value with the mask.
        /// Because FpgaLicensedFeatures is a flags style enumeration, we need to do
        /// "And" with the opposite of the mask.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="mask"></param>
        /// <returns></returns>
        public override FpgaLicensedFeatures ClearFlag(FpgaLicensedFeatures value, FpgaLicensedFeatures mask)
        {
            // Example: value Sweep|Emc with mask Emc gives Sweep.
            return value & ~mask;
        }

        /// <summary>
        /// Determines if the tested flag value state includes evaluation state (such as flag set, conflict or no force).
        /// This looks for the tested bit pattern in the state value.  If the flag is set, it will return true.
        /// </summary>
        /// <param name="value">The flag state value to test.</param>
        /// <param name="mask">The flag value to test for.</param>
        /// <returns>True if the tested flag is set.</returns>
        public override bool IsSet(FpgaLicensedFeatures value, FpgaLicensedFeatures mask)
        {
            // Every bit of the mask must be present, so a multi-flag mask needs all of them; an
            // empty mask is always set.
            return (value & mask) == mask;
        }

        /// <summary>
        /// Combines the two values by following the "or" truth table.
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public override FpgaLicensedFeatures CombineValues(FpgaLicensedFeatures value1, FpgaLicensedFeatures value2)
        {
            return value1 | value2;
        }


        /// <summary>
        /// User defined method for determining what value to assign to this state when the supplied physical licensekey is present.
        /// </summary>
        /// <param name="licenseKey">The license key to evaluate to determine the value to set </param>
        /// <returns>The value to assign when the indicated key is present</returns>
        protected override FpgaLicensedFeatures DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
        {
            // retrieve the license info for this key
            IPhysicalLicenseInfo fpgaLicense = LicenseHandler.GetPhysicalLicenseInfo(licenseKey);
            FpgaLicensedFeatures flags = FpgaLicensedFeatures.None;

            // Only the first match applies, in this order: FS2, then the EMC application, then
            // TDS. A license is checked against the option code, or the base id for EMC, and must
            // be in the Licensed state.
            if (IsEnabledOption(fpgaLicense, FpgaCapabilities.FS2_OPTION_CODE))
                flags = CombineValues(flags, FpgaLicensedFeatures.SweepFpgaImage);
            else if (IsEnabledApp(fpgaLicense, FpgaCapabilities.EMC_ApplicationNumber))
                flags = CombineValues(flags, FpgaLicensedFeatures.EmcFpgaImage);
            else if (IsEnabledOption(fpgaLicense, FpgaCapabilities.TDS_OPTION_CODE) && !IsLicensed(FpgaLicensedFeatures.FF2_TDS_LoaderFPGAImage))
                flags = CombineValues(flags, FpgaLicensedFeatures.FF2_TDS_LoaderFPGAImage);

            return flags;
        }

        private bool IsEnabledOption(IPhysicalLicenseInfo license, string opt)
        {
            // Compares option codes exactly and case-sensitively.
            if (!license.FeatureData.Option.Equals(opt))
                return false;

            return license.State == PhysicalLicenseState.Licensed;
        }

        private bool IsEnabledApp(IPhysicalLicenseInfo license, string baseId)
        {
            if (!license.FeatureData.BaseId.Equals(baseId))
                return false;

            return license.State == PhysicalLicenseState.Licensed;
        }
    }
}
