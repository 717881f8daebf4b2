/*
 * Defines a logical license passing "RF4" and "RF4" to SimpleHwLogicalLicense.
 */
namespace Agilent.SA.LogicalLicenses {
    public class RF4 : SimpleHwLogicalLicense {
        public RF4() :
            base( "RF4", "RF4" ) {
        }
    }
}
