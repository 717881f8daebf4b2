// Stand-in for the instrument application's configuration: the model number is a setting.
namespace Keysight.SA.InstConfInterfaces
{
    /// <summary>
    /// An IxSAConfiguration holding the model number it is given.
    /// </summary>
    public class XsaConfiguration : IxSAConfiguration
    {
        public XsaConfiguration(string modelNumber)
        {
            ModelNumber = modelNumber;
        }

        /// <summary>
        /// The instrument model number, for example "N9099B".
        /// </summary>
        public string ModelNumber { get; set; }
    }
}
