// Stand-in for the instrument application's debug assertion helper (Agilent.SA.Utils).
using System.Diagnostics;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Debug assertions that trace a failed condition and never throw.
    /// </summary>
    public static class AssertUtil
    {
        /// <summary>
        /// Traces message when condition is false.
        /// </summary>
        public static void DebugAssert(string source, bool condition, string message)
        {
            DebugAssert(source, condition, message, null, null);
        }

        /// <summary>
        /// Traces message, detail and data when condition is false.
        /// </summary>
        public static void DebugAssert(string source, bool condition, string message, string detail, object data)
        {
            if (condition)
            {
                return;
            }

            string text = string.Format("Assertion failed in {0}: {1}", source, message);
            if (!string.IsNullOrEmpty(detail))
            {
                text += " (" + detail + ")";
            }
            if (data != null)
            {
                text += " [" + data + "]";
            }
            Trace.WriteLine(text, "AssertUtil");
        }
    }
}
