/*
 * Declares FastPower as a SimpleHwLogicalLicense built from "FP1" and "FastPower".
 */
namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// FastPower License
    /// </summary>
    public class FastPower : SimpleHwLogicalLicense
    {
        public FastPower() : base("FP1", "FastPower")
        {}
    }
}
