// Stand-in for the instrument application's life cycle: records the exit request instead of exiting.
using System.Diagnostics;
using System.Threading;

namespace Keysight.Ccl.Api
{
    /// <summary>
    /// An IHostLifeCycle whose Exit only counts the request; the process goes on.
    /// </summary>
    public class HostLifeCycle : IHostLifeCycle
    {
        private int _exitCount;

        public bool XSARestart { get; set; }

        public bool IsConfirmationMessageNeeded { get; set; }

        /// <summary>
        /// How many times Exit was called.
        /// </summary>
        public int ExitCount { get { return Volatile.Read(ref _exitCount); } }

        /// <summary>
        /// Whether Exit was called.
        /// </summary>
        public bool ExitRequested { get { return ExitCount > 0; } }

        /// <summary>
        /// Records the request to exit (with the XSARestart and IsConfirmationMessageNeeded set then).
        /// </summary>
        public void Exit()
        {
            Interlocked.Increment(ref _exitCount);
            Trace.WriteLine(string.Format("Exit requested (restart={0}, confirm={1})", XSARestart, IsConfirmationMessageNeeded),
                "HostLifeCycle");
        }
    }
}
