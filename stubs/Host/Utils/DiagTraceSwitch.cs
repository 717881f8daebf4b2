// Stand-in for the instrument application's trace switch (Agilent.SA.Utils).
using System.Diagnostics;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// A TraceSwitch (Off until its Level is set).
    /// </summary>
    public class DiagTraceSwitch : TraceSwitch
    {
        public DiagTraceSwitch(string displayName, string description)
            : base(displayName, description)
        {
        }
    }
}
