/*
 * Declares LoNulling and ImNulling as SimpleHwLogicalLicenseNoDisplayTerm licenses, built from
 * "LFE"/"LoNulling" and "NUL"/"ImNulling".
 */
namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// LoNulling License
    /// </summary>
    public class LoNulling : SimpleHwLogicalLicenseNoDisplayTerm
    {
        public LoNulling()
            : base("LFE", "LoNulling")
        {
        }
    }

    /// <summary>
    /// ImNulling License
    /// </summary>
    public class ImNulling : SimpleHwLogicalLicenseNoDisplayTerm
    {
        public ImNulling()
            : base("NUL", "ImNulling")
        {
        }
    }
}
