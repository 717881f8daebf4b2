/*
 * Defines a logical license passing "DP4" and "Capture4GBMemory" to SimpleHwLogicalLicense.
 */
namespace Agilent.SA.LogicalLicenses
{
    public class Capture4GBMemory : SimpleHwLogicalLicense
    {
        public Capture4GBMemory()
            : base( "DP4", "Capture4GBMemory" )
        {
        }
    }
}
