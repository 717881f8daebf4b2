using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.Utils;

namespace Agilent.SA.LicenseHandlerInterfaces
{
    /// <summary>
    /// Called when a physical license of a subscribed group is added, changed or removed.
    /// </summary>
    public delegate void PhysicalLicenseGroupChangeEventDelegate(string groupId, PhysicalLicenseKey licKey, IPhysicalLicense license, PhysicalLicenseEventType eventType);

    /// <summary>
    /// Holds the physical licenses of the process: lookups, installed checks and subscriptions.
    /// </summary>
    public interface ILicenseHandler
    {
        bool ModelNumberIsValid { get; }
        string GetModelNumber();
        FirmwareVersionIdentifier FwVersion { get; }

        bool IsLicenseInstalled(string id, GroupByEnum searchType);
        bool IsLicenseInstalled(IPhysicalLicense license);
        IPhysicalLicenseInfo GetPhysicalLicenseInfo(PhysicalLicenseKey key);
        PhysicalLicenseKey[] GetPhysicalLicenseList(string searchId, GroupByEnum searchType);

        void SubscribeToPhysicalLicense(PhysicalLicenseKey key, PhysicalLicenseChangeEventDelegate callback);
        void SubscribeSecurelyToPhysicalLicense(PhysicalLicenseKey key, PhysicalLicenseChangeEventDelegate callback, string publicKeyToken);
        void UnSubscribeSecurelyFromPhysicalLicense(PhysicalLicenseKey key, PhysicalLicenseChangeEventDelegate callback, string publicKeyToken);
        void SubscribeToPhysicalLicenseGroup(string groupId, GroupByEnum searchType, PhysicalLicenseGroupChangeEventDelegate callback);
        void UnSubscribeToPhysicalLicenseGroup(string groupId, PhysicalLicenseGroupChangeEventDelegate callback);
    }

    public static class LicenseHandlerHelper
    {
        private static readonly object _lock = new object();
        private static ILicenseHandler _handler;

        /// <summary>
        /// The one license handler of the process, made on first call.
        /// </summary>
        public static ILicenseHandler GetLicenseHandler()
        {
            lock (_lock)
            {
                if (_handler == null)
                {
                    _handler = new Agilent.SA.LicenseHandler.LicenseHandler();
                }
                return _handler;
            }
        }
    }
}
