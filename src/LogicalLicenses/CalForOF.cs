/*
 * Defines a logical license passing "CAL" and "CalibrationForOF" to SimpleHwLogicalLicense.
 */
namespace Agilent.SA.LogicalLicenses {
    public class CalForOF :  SimpleHwLogicalLicense {
        public CalForOF() :
            base( "CAL", "CalibrationForOF" ) {
        }
    }
}
