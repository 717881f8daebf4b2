using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.LicenseCommonInterfaces;
namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    ///
    /// </summary>
    public class ExtIfOut : SimpleHwLogicalLicense
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ExtIfOut()
            : base("CRW", "ExtIfOut")
        {
        }
    }
}
