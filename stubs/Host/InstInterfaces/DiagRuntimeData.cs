// Stand-in for the instrument application's diagnostic log: traces and keeps the code markers.
using System.Collections.Generic;
using System.Diagnostics;

namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// An IDiagRuntimeData that traces each code marker and keeps it in Markers.
    /// </summary>
    public class DiagRuntimeData : IDiagRuntimeData
    {
        private readonly List<string> _markers = new List<string>();
        private readonly object _stateLock = new object();

        /// <summary>
        /// The markers added so far, oldest first, each as "category: message" (a copy).
        /// </summary>
        public IReadOnlyList<string> Markers
        {
            get
            {
                lock (_stateLock)
                {
                    return _markers.ToArray();
                }
            }
        }

        public void AddCodeMarkerIf(bool condition, DiagRuntimeCategory category, string message)
        {
            if (condition)
            {
                AddCodeMarker(category, message);
            }
        }

        public void AddCodeMarker(DiagRuntimeCategory category, string message)
        {
            string marker = string.Format("{0}: {1}", category, message);
            lock (_stateLock)
            {
                _markers.Add(marker);
            }
            Trace.WriteLine(marker, "DiagRuntimeData");
        }
    }
}
