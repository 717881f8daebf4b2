/*
 * Declares LowBandSwitchBypass as a SimpleHwLogicalLicense built from "LNP" and
 * "LowBandSwitchBypass".
 */
namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// LowBandSwitchBypass License
    /// </summary>
    public class LowBandSwitchBypass : SimpleHwLogicalLicense
    {
        public LowBandSwitchBypass()
            : base("LNP", "LowBandSwitchBypass")
        {}
    }
}
