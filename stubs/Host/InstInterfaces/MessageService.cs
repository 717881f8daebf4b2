// Stand-in for the instrument application's message display: writes to the console and keeps
// every posted message.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// An IMessageService that writes each message to the console and keeps it in Messages.
    /// </summary>
    public class MessageService : IMessageService
    {
        private readonly List<PostedMessage> _messages = new List<PostedMessage>();
        private readonly object _stateLock = new object();

        /// <summary>
        /// The messages posted so far, oldest first (a copy).
        /// </summary>
        public IReadOnlyList<PostedMessage> Messages
        {
            get
            {
                lock (_stateLock)
                {
                    return _messages.ToArray();
                }
            }
        }

        /// <summary>
        /// Posts the catalog text of messageKey formatted with args when resourceManager is an
        /// ISAResourceManager that holds the key; otherwise the key followed by the args.
        /// </summary>
        public void PostWarningMsg(ScpiStatusNumber status, object resourceManager, string messageKey, object[] args)
        {
            string format = null;
            var manager = resourceManager as ISAResourceManager;
            if (manager != null)
            {
                format = manager.GetMessage(messageKey);
            }

            string text;
            if (format != null)
            {
                text = string.Format(CultureInfo.InvariantCulture, format, args ?? new object[0]);
            }
            else if ((args != null) && (args.Length > 0))
            {
                text = messageKey + ": " + string.Join(", ", args);
            }
            else
            {
                text = messageKey;
            }
            Post(new PostedMessage(status, false, messageKey, text));
        }

        /// <summary>
        /// Posts message as an error.
        /// </summary>
        public void PostErrorMsg(ScpiStatusNumber status, string message)
        {
            Post(new PostedMessage(status, true, null, message));
        }

        private void Post(PostedMessage message)
        {
            lock (_stateLock)
            {
                _messages.Add(message);
            }
            Console.WriteLine(message.ToString());
        }
    }

    /// <summary>
    /// One message posted to MessageService.
    /// </summary>
    public class PostedMessage
    {
        public PostedMessage(ScpiStatusNumber status, bool isError, string messageKey, string text)
        {
            Status = status;
            IsError = isError;
            MessageKey = messageKey;
            Text = text;
        }

        public ScpiStatusNumber Status { get; private set; }

        /// <summary>True for PostErrorMsg, false for PostWarningMsg.</summary>
        public bool IsError { get; private set; }

        /// <summary>The catalog key of a warning; null for an error.</summary>
        public string MessageKey { get; private set; }

        /// <summary>The text as shown.</summary>
        public string Text { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} ({1}): {2}", IsError ? "Error" : "Warning", Status, Text);
        }
    }
}
