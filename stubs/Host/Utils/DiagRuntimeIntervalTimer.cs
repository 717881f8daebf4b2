// Stand-in for the instrument application's diagnostic interval timer (Agilent.SA.Utils).
using System.Diagnostics;
using Agilent.SA.InstInterfaces;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Times an interval and traces it when stopped.
    /// </summary>
    public class DiagRuntimeIntervalTimer
    {
        private readonly string _name;
        private readonly DiagRuntimeCategory _category;
        private readonly TraceLevel _level;
        private readonly Stopwatch _stopwatch;

        private DiagRuntimeIntervalTimer(string name, DiagRuntimeCategory category, TraceLevel level)
        {
            _name = name;
            _category = category;
            _level = level;
            _stopwatch = Stopwatch.StartNew();
        }

        /// <summary>
        /// A started timer when condition is true, otherwise null.
        /// </summary>
        public static DiagRuntimeIntervalTimer CreateDiagTimerIf(bool condition, string name, DiagRuntimeCategory category, TraceLevel level)
        {
            return condition ? new DiagRuntimeIntervalTimer(name, category, level) : null;
        }

        /// <summary>
        /// Stops the timer and traces its name, message and the elapsed time.
        /// </summary>
        public void Stop(string message)
        {
            _stopwatch.Stop();
            Trace.WriteLine(string.Format("{0} {1}: {2} ({3} ms)", _level, _name, message, _stopwatch.ElapsedMilliseconds),
                _category.ToString());
        }
    }
}
