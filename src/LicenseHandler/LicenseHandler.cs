using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.Utils;
using Keysight.SA.InstConfInterfaces;

namespace Agilent.SA.LicenseHandler
{
    /// <summary>
    /// Holds the physical licenses of the process. The application hands it the licence servers
    /// (AddProvider) and the catalogs of the licenses it knows (AddFactory); the logical licenses
    /// look licenses up and subscribe to them through ILicenseHandler.
    /// </summary>
    public class LicenseHandler : ILicenseHandler
    {
        private class GroupSubscription
        {
            public string GroupId;
            public GroupByEnum SearchType;
            public PhysicalLicenseGroupChangeEventDelegate Callback;
        }

        private readonly object _stateLock = new object();
        private readonly List<IPhysicalLicenseProvider> _providers = new List<IPhysicalLicenseProvider>();
        private readonly SortedDictionary<PhysicalLicenseKey, IPhysicalLicense> _licenses = new SortedDictionary<PhysicalLicenseKey, IPhysicalLicense>();
        private readonly List<GroupSubscription> _groupSubscriptions = new List<GroupSubscription>();

        #region Ways in for the application

        /// <summary>
        /// Registers a licence server; licenses that have no provider yet get this one.
        /// </summary>
        public void AddProvider(IPhysicalLicenseProvider provider)
        {
            IPhysicalLicense[] withoutProvider;
            lock (_stateLock)
            {
                _providers.Add(provider);
                withoutProvider = _licenses.Values.Where(license => license.Provider == null).ToArray();
            }

            foreach (IPhysicalLicense license in withoutProvider)
            {
                license.Provider = provider;
            }
        }

        /// <summary>
        /// Creates a physical license for each definition of the factory, one per key: a second
        /// definition of a key is merged into the license already held.
        /// </summary>
        public void AddFactory(IPhysicalLicenseFactory factory)
        {
            string fwVersion = FwVersion == null ? string.Empty : FwVersion.ToString();
            foreach (IPhysicalLicenseCreationInfo info in factory.LicenseList)
            {
                IPhysicalLicense held;
                lock (_stateLock)
                {
                    _licenses.TryGetValue(info.Key, out held);
                }

                if (held != null)
                {
                    held.MergeDefinition(info);
                    continue;
                }

                IPhysicalLicense license = factory.CreatePhysicalLicense(this, info, factory as IModelPhysicalLicenseFactory, fwVersion, info.Version);
                if (license == null)
                {
                    continue;
                }

                license.Provider = GetProvider(license.Key);
                if (!license.IsActiveState)
                {
                    license.Validate();
                }

                GroupSubscription[] subscribers;
                lock (_stateLock)
                {
                    if (_licenses.ContainsKey(license.Key))
                    {
                        continue;
                    }
                    _licenses.Add(license.Key, license);
                    subscribers = _groupSubscriptions.Where(s => Matches(license, s.GroupId, s.SearchType)).ToArray();
                }

                foreach (GroupSubscription subscriber in subscribers)
                {
                    subscriber.Callback(subscriber.GroupId, license.Key, license, PhysicalLicenseEventType.Added);
                }
            }
        }

        #endregion

        #region ILicenseHandler

        public bool ModelNumberIsValid
        {
            get { return !string.IsNullOrEmpty(GetModelNumber()); }
        }

        /// <summary>
        /// The model number of the instrument configuration, or empty without one.
        /// </summary>
        public string GetModelNumber()
        {
            IxSAConfiguration config = InstrumentServiceProvider.GetService<IxSAConfiguration>();
            return (config == null || config.ModelNumber == null) ? string.Empty : config.ModelNumber;
        }

        /// <summary>
        /// The running firmware.
        /// </summary>
        public FirmwareVersionIdentifier FwVersion
        {
            get { return FwRev.GetSystemFwRev(); }
        }

        /// <summary>
        /// True only when a registered licence server says the license is active.
        /// </summary>
        public bool IsLicenseInstalled(IPhysicalLicense license)
        {
            IPhysicalLicenseProvider[] providers;
            lock (_stateLock)
            {
                providers = _providers.ToArray();
            }
            return providers.Any(provider => provider.IsActiveLicense(license.Key));
        }

        /// <summary>
        /// Whether a license matching the id is held: any at all for PotentialPhysicalLicenseOrNot,
        /// else one in an active state.
        /// </summary>
        public bool IsLicenseInstalled(string id, GroupByEnum searchType)
        {
            bool anyState = searchType.IsSet(GroupByEnum.PotentialPhysicalLicenseOrNot);
            return FindLicenses(id, searchType).Any(license => anyState || PhysicalLicenseInfo.IsAnActiveState(license.State));
        }

        public IPhysicalLicenseInfo GetPhysicalLicenseInfo(PhysicalLicenseKey key)
        {
            IPhysicalLicense license;
            lock (_stateLock)
            {
                _licenses.TryGetValue(key, out license);
            }
            return license;
        }

        public PhysicalLicenseKey[] GetPhysicalLicenseList(string searchId, GroupByEnum searchType)
        {
            return FindLicenses(searchId, searchType).Select(license => license.Key).ToArray();
        }

        public void SubscribeToPhysicalLicense(PhysicalLicenseKey key, PhysicalLicenseChangeEventDelegate callback)
        {
            IPhysicalLicense license = GetPhysicalLicenseInfo(key) as IPhysicalLicense;
            if (license != null)
            {
                Join(license, callback);
            }
        }

        /// <summary>
        /// Subscribes only where the token is the license's own.
        /// </summary>
        public void SubscribeSecurelyToPhysicalLicense(PhysicalLicenseKey key, PhysicalLicenseChangeEventDelegate callback, string publicKeyToken)
        {
            IPhysicalLicense license = GetPhysicalLicenseInfo(key) as IPhysicalLicense;
            if (license != null && license.PublicKeyToken == publicKeyToken)
            {
                Join(license, callback);
            }
        }

        public void UnSubscribeSecurelyFromPhysicalLicense(PhysicalLicenseKey key, PhysicalLicenseChangeEventDelegate callback, string publicKeyToken)
        {
            IPhysicalLicense license = GetPhysicalLicenseInfo(key) as IPhysicalLicense;
            if (license != null && license.PublicKeyToken == publicKeyToken)
            {
                license.Changed -= callback;
            }
        }

        public void SubscribeToPhysicalLicenseGroup(string groupId, GroupByEnum searchType, PhysicalLicenseGroupChangeEventDelegate callback)
        {
            lock (_stateLock)
            {
                _groupSubscriptions.Add(new GroupSubscription { GroupId = groupId, SearchType = searchType, Callback = callback });
            }
        }

        public void UnSubscribeToPhysicalLicenseGroup(string groupId, PhysicalLicenseGroupChangeEventDelegate callback)
        {
            lock (_stateLock)
            {
                _groupSubscriptions.RemoveAll(s => s.GroupId == groupId && s.Callback == callback);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The callback joins the license's Changed event. A license already in an active state
        /// tells its new subscriber so, on another thread, once the subscriber's own bookkeeping
        /// of the subscription is done.
        /// </summary>
        private static void Join(IPhysicalLicense license, PhysicalLicenseChangeEventDelegate callback)
        {
            license.Changed += callback;
            if (license.IsActiveState)
            {
                Task.Factory.StartNew(() => callback(license.Key, new PhysicalLicenseChangedEventArgs(license, PhysicalLicenseEventType.Added)));
            }
        }

        /// <summary>
        /// The first licence server that knows the license as active, else the first one.
        /// </summary>
        private IPhysicalLicenseProvider GetProvider(PhysicalLicenseKey key)
        {
            lock (_stateLock)
            {
                return _providers.FirstOrDefault(provider => provider.IsActiveLicense(key)) ?? _providers.FirstOrDefault();
            }
        }

        private IPhysicalLicense[] FindLicenses(string id, GroupByEnum searchType)
        {
            lock (_stateLock)
            {
                return _licenses.Values.Where(license => Matches(license, id, searchType)).ToArray();
            }
        }

        /// <summary>
        /// The search rules of the logical licenses' search entries; Feature and
        /// PotentialPhysicalLicenseOrNot match the same feature.
        /// </summary>
        private static bool Matches(IPhysicalLicense license, string id, GroupByEnum searchType)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            StringComparison ignoreCase = StringComparison.InvariantCultureIgnoreCase;
            if ((searchType.IsSet(GroupByEnum.Feature) || searchType.IsSet(GroupByEnum.PotentialPhysicalLicenseOrNot)) &&
                license.Feature.Equals(new PhysicalLicenseKey(id, false).Feature, ignoreCase))
            {
                return true;
            }

            IPhysLicFeatureTemplateData data = license.TemplateData;
            if (searchType.IsSet(GroupByEnum.LicenseBaseId) && id.Equals(data.BaseId, ignoreCase))
            {
                return true;
            }
            if (searchType.IsSet(GroupByEnum.TemplateId) && id.Equals(license.Feature, ignoreCase))
            {
                return true;
            }
            if (searchType.IsSet(GroupByEnum.LicenseGroupId) && id.Equals(data.LicenseGroupId, ignoreCase))
            {
                return true;
            }
            if (searchType.IsSet(GroupByEnum.LicenseId) &&
                id.Equals((data.UsesPrefix ? data.Prefix : "") + data.BaseId + (data.UsesGeneration ? data.Generation : ""), ignoreCase))
            {
                return true;
            }
            return searchType.IsSet(GroupByEnum.GenerationAggregateId) && license.Feature.StartsWith(id, ignoreCase);
        }

        #endregion
    }
}
