using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;


namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// License Key EA3
    /// </summary>
    public class ElectronicAtten : SimpleHwLogicalLicenseNoDisplayTerm
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ElectronicAtten()
            : base("EA3", "ElectronicAtten")
        {
        }
    }
}
