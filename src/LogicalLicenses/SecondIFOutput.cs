namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// License Key SECIFOUTPUT
    /// </summary>
    public class SecondIFOutput : SimpleHwLogicalLicenseNoDisplayTerm
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SecondIFOutput()
            : base("CR3", "SecondIFOutput")
        {
        }
    }
}
