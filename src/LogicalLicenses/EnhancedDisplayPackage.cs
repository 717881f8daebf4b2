using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Enhanced Feature Display:
    /// 
    /// Option code:
    /// EDP
    /// </summary>
    public class EnhancedDisplayPackage : SimpleHwLogicalLicense
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public EnhancedDisplayPackage()
            : base("EDP", "EnhancedDisplayPackage")
        {
        }
    }
}
