/*
 * Defines a logical license passing "107" and "AudioInput" to SimpleHwLogicalLicense.
 */
namespace Agilent.SA.LogicalLicenses
{
    public class AudioInput: SimpleHwLogicalLicense
    {
        public AudioInput()
            : base("107", "AudioInput")
        {
        }
    }
}
