using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.LicenseCommonInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// License Key BBA
    /// </summary>
    public class BaseBandIQInputs : SimpleHwLogicalLicense
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BaseBandIQInputs()
            : base("BBA", "BaseBandIQInputs")
        {
        }
    }

}
