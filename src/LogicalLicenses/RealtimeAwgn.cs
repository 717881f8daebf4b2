/*
 * Passes option code AW1 and feature name RealTimeAWGN to its hardware logical license base class.
 */
using Agilent.SA.LicenseCommonInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    public class RealTimeAWGN : SimpleHwLogicalLicense
    {
        public RealTimeAWGN()
            : base("AW1", "RealTimeAWGN")
        {
        }
    }
}
