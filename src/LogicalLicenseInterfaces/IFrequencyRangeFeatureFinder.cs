namespace Agilent.SA.LogicalLicenseInterfaces
{
    /// <summary>
    /// Finds the frequency-range feature that covers a frequency.
    /// </summary>
    public interface IFrequencyRangeFeatureFinder
    {
        /// <summary>
        /// The frequency-range option with the lowest frequency that is at least freqInHz, or null
        /// if none covers it.
        /// </summary>
        string FindDefinedFeature(double freqInHz);
    }
}
