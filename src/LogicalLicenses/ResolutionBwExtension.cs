/*
 * Defines a logical license passing "RBE" and "ResolutionBwExtension" to SimpleHwLogicalLicense.
 */
namespace Agilent.SA.LogicalLicenses {
    public class ResolutionBwExtension : SimpleHwLogicalLicense {
        public ResolutionBwExtension() : base( "RBE", "ResolutionBwExtension" ) {
        }
    }
}
