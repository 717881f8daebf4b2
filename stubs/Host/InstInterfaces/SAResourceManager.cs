// Stand-in for the instrument application's message catalog: a small built-in catalog with the
// message keys the licensing code uses.
using System.Collections.Generic;

namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// An ISAResourceManagerFactory that keeps managers by name.
    /// </summary>
    public class SAResourceManagerFactory : ISAResourceManagerFactory
    {
        private readonly Dictionary<string, ISAResourceManager> _managers = new Dictionary<string, ISAResourceManager>();
        private readonly object _stateLock = new object();

        /// <summary>
        /// The manager registered under name, or null.
        /// </summary>
        public ISAResourceManager GetResourceManager(string name)
        {
            lock (_stateLock)
            {
                ISAResourceManager manager;
                if ((name != null) && _managers.TryGetValue(name, out manager))
                {
                    return manager;
                }
            }
            return null;
        }

        /// <summary>
        /// Makes a manager with the built-in catalog (standing in for the catalog at catalogPath)
        /// and registers it under name.
        /// </summary>
        public ISAResourceManager CreateResourceManager(string name, string catalogPath)
        {
            var manager = new SAResourceManager();
            lock (_stateLock)
            {
                _managers[name] = manager;
            }
            return manager;
        }
    }

    /// <summary>
    /// An ISAResourceManager over the built-in catalog. The termination messages take
    /// {0} = feature display name, {1} = hours, {2} = minutes, {3} = seconds (each already worded by
    /// Licensing.TimeHours/TimeMinutes/TimeSeconds, or empty).
    /// </summary>
    public class SAResourceManager : ISAResourceManager
    {
        private static readonly Dictionary<string, string> _catalog = new Dictionary<string, string>
        {
            { "Licensing.TimeSeconds", "{0} second(s)" },
            { "Licensing.TimeMinutes", "{0} minute(s)" },
            { "Licensing.TimeHours", "{0} hour(s)" },
            { "Licensing.NoLicenseTerminate4", "The license for {0} is no longer available; access to it ends in {1}{2}{3}." },
            { "Licensing.RemovedPleaseRestartXSA", "The license for {0} has been removed; please restart the application within {1}{2}{3}." },
            { "Licensing.ExpiredPleaseRestartXSA", "The license for {0} has expired; please restart the application within {1}{2}{3}." },
            { "Licensing.RemovedAutoRestartXSA", "The license for {0} has been removed; the application restarts in {1}{2}{3}." },
            { "Licensing.ExpiredAutoRestartXSA", "The license for {0} has expired; the application restarts in {1}{2}{3}." },
        };

        /// <summary>
        /// The format string for key, or null when the catalog lacks it.
        /// </summary>
        public string GetMessage(string key)
        {
            string message;
            if ((key != null) && _catalog.TryGetValue(key, out message))
            {
                return message;
            }
            return null;
        }

        /// <summary>
        /// This manager when its catalog holds messageKey, otherwise null.
        /// </summary>
        public object GetResourceManager(string messageKey)
        {
            return (GetMessage(messageKey) != null) ? this : null;
        }
    }
}
