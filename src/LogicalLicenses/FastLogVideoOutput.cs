using Agilent.SA.LicenseCommonInterfaces;


namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Fast Log Video Output logical licennse.
    /// </summary>
    public class FastLogVideoOutput : SimpleHwLogicalLicenseNoDisplayTerm
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FastLogVideoOutput()
            : base("ALV", "FastLogVideoOutput")
        {
        }
    }
}
