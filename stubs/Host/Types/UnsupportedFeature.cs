// Stand-in for the instrument application's switches for unsupported features (Agilent.SA.Types).
using System;
using System.Collections.Generic;

namespace Agilent.SA.Types
{
    /// <summary>
    /// Names of unsupported features that are switched on; none by default.
    /// </summary>
    public static class UnsupportedFeature
    {
        private static readonly HashSet<string> _enabledNames = new HashSet<string>(StringComparer.Ordinal);

        /// <summary>
        /// The names switched on; add a name to enable it.
        /// </summary>
        public static ISet<string> EnabledNames { get { return _enabledNames; } }

        /// <summary>
        /// Whether featureName is switched on.
        /// </summary>
        public static bool Enabled(string featureName)
        {
            return (featureName != null) && _enabledNames.Contains(featureName);
        }
    }
}
