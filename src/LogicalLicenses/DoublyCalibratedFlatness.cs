namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// License Key DCF
    /// </summary>
    public class DoublyCalibratedFlatness : SimpleHwLogicalLicense
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DoublyCalibratedFlatness()
            : base("DCF", "DoublyCalibratedFlatness")
        {
        }
    }
}
