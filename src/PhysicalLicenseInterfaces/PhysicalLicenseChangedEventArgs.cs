using System;
using Agilent.SA.LicenseCommonInterfaces;

namespace Agilent.SA.PhysicalLicenseInterfaces
{
    public delegate void PhysicalLicenseChangeEventDelegate(PhysicalLicenseKey key, PhysicalLicenseChangedEventArgs args);

    /// <summary>
    /// A change of a physical license: a snapshot of the license and what happened to it.
    /// </summary>
    public class PhysicalLicenseChangedEventArgs : EventArgs
    {
        public PhysicalLicenseChangedEventArgs(IPhysicalLicenseInfo license, PhysicalLicenseEventType eventType)
        {
            License = license;
            EventType = eventType;
        }

        public IPhysicalLicenseInfo License { get; private set; }

        public PhysicalLicenseEventType EventType { get; private set; }
    }
}
