/*
 * Declares HwAcceleratedFastPower as a SimpleHwLogicalLicense built from "FP2" and
 * "HwAcceleratedFastPower".
 */
namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// HWAcceleratedFastPower License
    /// </summary>
    public class HwAcceleratedFastPower : SimpleHwLogicalLicense
    {
        public HwAcceleratedFastPower()
            : base("FP2", "HwAcceleratedFastPower")
        { }
    }
}
