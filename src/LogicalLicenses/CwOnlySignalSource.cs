/*
 * Defines a logical license passing "CWS" and "SignalSourceCW" to SimpleHwLogicalLicense.
 */
namespace Agilent.SA.LogicalLicenses
{
    public class CwOnlySignalSource : SimpleHwLogicalLicense
    {
        public CwOnlySignalSource() : base( "CWS", "SignalSourceCW" )
        {
        }
    }
}
