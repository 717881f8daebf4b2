namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// License Key CRP
    /// </summary>
    public class ArbitraryIfOut : SimpleHwLogicalLicenseNoDisplayTerm
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ArbitraryIfOut()
            : base("CRP", "ArbitraryIfOut")
        {
        }
    }
}
