/*
 * Declares ExternalMixing as a SimpleHwLogicalLicense built from "EXM" and "ExternalMixing".
 */
namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// ExternalMixing License
    /// </summary>
    public class ExternalMixing : SimpleHwLogicalLicense
    {
        public ExternalMixing() : base("EXM", "ExternalMixing")
        { }
    }
}
