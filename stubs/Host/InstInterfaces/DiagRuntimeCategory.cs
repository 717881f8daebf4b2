// Stand-in for the instrument application's diagnostic categories (Agilent.SA.InstInterfaces).
namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// Category of a diagnostic timer or code marker.
    /// </summary>
    public enum DiagRuntimeCategory
    {
        Ambiguous,
        MeasurementDataInc
    }
}
