/*
 * Defines a logical license keyed to option S40 in the Sa special group, registered through an
 * option-subset filter rather than a plain option code.
 */
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;


namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// License Key S40
    /// </summary>
    public class BaseBandIQAnalysisBW : LogicalLicenseBase
    {
        private const string BASEBAND_IQ_ANALYSIS_BW_OPTION_CODE = "S40";

        /// <summary>
        /// Constructor.
        /// </summary>
        public BaseBandIQAnalysisBW()
        {
            Feature = "BaseBandIQAnalysisBW";
            // The display name is kept identical to the internal feature name.
            DisplayFeature = Feature;
            AddId(LicenseSpecialGroupEnum.Sa, new SpecialGroupAcceptOptSubsetFilter(LicenseSpecialGroupEnum.Sa, BASEBAND_IQ_ANALYSIS_BW_OPTION_CODE), true);
        }
    }
}
