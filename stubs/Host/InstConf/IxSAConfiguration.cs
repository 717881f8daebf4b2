// Stand-in for the instrument application's configuration service (Keysight.SA.InstConfInterfaces).
namespace Keysight.SA.InstConfInterfaces
{
    /// <summary>
    /// The instrument's configuration.
    /// </summary>
    public interface IxSAConfiguration
    {
        /// <summary>The instrument model number, for example "N9099B".</summary>
        string ModelNumber { get; }
    }
}
