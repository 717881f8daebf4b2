/*
 * Defines a logical license with two registered physical sources: option DP2 under the AppSw
 * grouping, and option B40 in the Sa special group via a subset filter. Termination warnings are
 * suppressed because the license is treated as constant.
 */
using System;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// License Key DP2
    /// </summary>
    public class DigitalProcessingHw : LogicalLicenseBase
    {
        private const string DIGITAL_PROCESSING_HARDWARE_DIF40_OPTION_CODE = "DP2";
        private const string DIGITAL_PROCESSING_HARDWARE_40MHz_BW_OPTION_CODE = "B40";

        /// <summary>
        /// Constructor.
        /// </summary>
        public DigitalProcessingHw()
        {
            Feature = "DigitalProcessingHw";
            DisplayFeature = Feature;
            // DP2 is added by plain option code under AppSw, unlike B40 below, which goes through
            // the Sa special-group filter.
            AddId(DIGITAL_PROCESSING_HARDWARE_DIF40_OPTION_CODE, LicenseCommonInterfaces.GroupByEnum.AppSw);
            AddId(LicenseSpecialGroupEnum.Sa, new SpecialGroupAcceptOptSubsetFilter(LicenseSpecialGroupEnum.Sa, DIGITAL_PROCESSING_HARDWARE_40MHz_BW_OPTION_CODE), true);
        }
        /// <summary>
        /// Do nothing since the license is a constant.
        /// </summary>
        protected override void DisplayTerminationWarningMessage(Int32 seconds)
        {
        }
    }
}
