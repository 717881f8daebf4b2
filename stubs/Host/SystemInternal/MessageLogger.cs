// Stand-in for the instrument application's event-log publisher (Agilent.SA.SystemInternal):
// traces what it publishes instead of writing the Windows event log.
using System;
using System.Diagnostics;

namespace Agilent.SA.SystemInternal
{
    /// <summary>
    /// The one event-log publisher of the process.
    /// </summary>
    public class MessageLogger
    {
        private static readonly MessageLogger _instance = new MessageLogger();

        private MessageLogger()
        {
        }

        public static MessageLogger Instance { get { return _instance; } }

        public void PublishData(string message, EventLogEntryType entryType)
        {
            Publish(string.Format("{0}: {1}", entryType, message));
        }

        public void PublishException(string message, Exception ex)
        {
            Publish(string.Format("Error: {0}: {1}", message, ex));
        }

        private void Publish(string entry)
        {
            Trace.WriteLine(entry, "MessageLogger");
        }
    }
}
