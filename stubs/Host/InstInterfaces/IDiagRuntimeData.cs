// Stand-in for the instrument application's diagnostic log (Agilent.SA.InstInterfaces).
namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// Records code markers in the instrument's diagnostic log.
    /// </summary>
    public interface IDiagRuntimeData
    {
        /// <summary>Adds a code marker when condition is true.</summary>
        void AddCodeMarkerIf(bool condition, DiagRuntimeCategory category, string message);

        /// <summary>Adds a code marker.</summary>
        void AddCodeMarker(DiagRuntimeCategory category, string message);
    }
}
