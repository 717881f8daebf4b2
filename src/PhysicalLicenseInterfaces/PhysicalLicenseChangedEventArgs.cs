using System;
using Agilent.SA.LicenseCommonInterfaces;

namespace Agilent.SA.PhysicalLicenseInterfaces
{
    public delegate void PhysicalLicenseChangeEventDelegate(PhysicalLicenseKey key, PhysicalLicenseChangedEventArgs args);

    /// <summary>
    /// A change of a physical license: what happened to it.
    /// </summary>
    public class PhysicalLicenseChangedEventArgs : EventArgs
    {
        public PhysicalLicenseChangedEventArgs(IPhysicalLicenseInfo license, PhysicalLicenseEventType eventType)
        {
            EventType = eventType;
        }

        public PhysicalLicenseEventType EventType { get; private set; }
    }
}
