namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// ApdAndMonitorSpectrum license:
    /// </summary>
    public class ApdAndMonitorSpectrum : SimpleHwLogicalLicense
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ApdAndMonitorSpectrum()
            : base("AMS", "ApdAndMonitorSpectrum")
        {
        }

    }

}
