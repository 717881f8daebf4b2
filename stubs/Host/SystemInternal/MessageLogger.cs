// Stand-in for the instrument application's event-log publisher (Agilent.SA.SystemInternal):
// traces and keeps what it publishes instead of writing the Windows event log.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Agilent.SA.SystemInternal
{
    /// <summary>
    /// The one event-log publisher of the process.
    /// </summary>
    public class MessageLogger
    {
        private static readonly MessageLogger _instance = new MessageLogger();

        private readonly List<string> _entries = new List<string>();
        private readonly object _stateLock = new object();

        private MessageLogger()
        {
        }

        public static MessageLogger Instance { get { return _instance; } }

        /// <summary>
        /// The entries published so far, oldest first, each as "type: message" (a copy).
        /// </summary>
        public IReadOnlyList<string> Entries
        {
            get
            {
                lock (_stateLock)
                {
                    return _entries.ToArray();
                }
            }
        }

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
            lock (_stateLock)
            {
                _entries.Add(entry);
            }
            Trace.WriteLine(entry, "MessageLogger");
        }
    }
}
