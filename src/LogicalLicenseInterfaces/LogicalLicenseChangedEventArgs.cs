using System;

namespace Agilent.SA.LogicalLicenseInterfaces
{
    /// <summary>
    /// A change of a logical license: a snapshot of the license, the item that changed and what
    /// happened.
    /// </summary>
    public class LogicalLicenseChangedEventArgs : EventArgs
    {
        public LogicalLicenseChangedEventArgs(ILogicalLicenseInfo info, LogicalLicenseInfoItem item, LogicalLicenseEventType eventType)
        {
            Info = info;
            Item = item;
            EventType = eventType;
        }

        public ILogicalLicenseInfo Info { get; private set; }

        public LogicalLicenseInfoItem Item { get; private set; }

        public LogicalLicenseEventType EventType { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} {1}: {2}", EventType, Item, Info);
        }
    }
}
