/*
 * Defines a logical license passing "RFB" and "RFB" to SimpleHwLogicalLicense.
 */
namespace Agilent.SA.LogicalLicenses {
    public class RFB : SimpleHwLogicalLicense {
        public RFB() : base( "RFB", "RFB" ) {
        }
    }
}
