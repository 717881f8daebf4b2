/*
 * Declares ESC as a SimpleHwLogicalLicense built from "ESC" and "ExternalSourceControl".
 */
namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// ExternalSourceControl License
    /// </summary>
    public class ESC : SimpleHwLogicalLicense
    {
        public ESC() : base("ESC", "ExternalSourceControl")
        { }
    }
}
