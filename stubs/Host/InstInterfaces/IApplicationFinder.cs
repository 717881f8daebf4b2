// Stand-in for the instrument application's application directory (Agilent.SA.InstInterfaces).
namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// Finds what the application knows about a licensed feature.
    /// </summary>
    public interface IApplicationFinder
    {
        /// <summary>The information for feature, or null when the feature is unknown.</summary>
        IApplicationInfo GetApplicationInfo(string feature);
    }

    /// <summary>
    /// What the application knows about a feature.
    /// </summary>
    public interface IApplicationInfo
    {
        /// <summary>Comma-separated titles; the first is the main title.</summary>
        string Titles { get; }
    }
}
