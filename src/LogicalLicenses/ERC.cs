/*
 * Declares ERC as a SimpleHwLogicalLicense built from "ERC" and "ExternalRefCoupling".
 */
namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// ExternalRefCoupling License
    /// </summary>
    public class ERC : SimpleHwLogicalLicense
    {
        public ERC() : base("ERC", "ExternalRefCoupling")
        { }
    }
}
