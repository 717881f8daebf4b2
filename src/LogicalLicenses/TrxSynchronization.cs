using Agilent.SA.Types;
using Agilent.SA.LicenseCommonInterfaces;


namespace Agilent.SA.LogicalLicenses
{              
    /// <summary>
    /// Defines TrxSynchronization
    /// </summary>
    public class TrxSynchronization : HwLogicalLicenseWithTermination
    {
        #region Implementation


        /// <summary>
        /// Either the fixed or the transportable option enables this license.
        /// </summary>
        private const string TRX_SYNC_FIXED_OPTION_CODE = "XFP";
        private const string TRX_SYNC_TRANSPORTABLE_OPTION_CODE = "XTP";
        #endregion

        /// <summary>
        /// Defines a capability to synchronize data acquisition across transportable geometry
        /// </summary>
        public TrxSynchronization()
        {
            Feature = "TrxSynchronization";
            DisplayFeature = Feature;
            AddId(TRX_SYNC_FIXED_OPTION_CODE, GroupByEnum.Option);
            AddId(TRX_SYNC_TRANSPORTABLE_OPTION_CODE, GroupByEnum.Option);
        }
    }
}
