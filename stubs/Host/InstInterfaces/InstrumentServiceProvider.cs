// Stand-in for the instrument application's service locator (Agilent.SA.InstInterfaces).
using System;
using System.Collections.Generic;

namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// A process-wide table from service type to the object registered for it.
    /// </summary>
    public static class InstrumentServiceProvider
    {
        private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private static readonly object _stateLock = new object();

        /// <summary>
        /// The object registered for T, or null (default) when nothing is registered.
        /// </summary>
        public static T GetService<T>()
        {
            lock (_stateLock)
            {
                object service;
                if (_services.TryGetValue(typeof(T), out service))
                {
                    return (T)service;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Registers service for T, replacing any earlier registration.
        /// </summary>
        public static void AddService<T>(T service)
        {
            lock (_stateLock)
            {
                _services[typeof(T)] = service;
            }
        }

        /// <summary>
        /// Removes the registration for serviceType, if any.
        /// </summary>
        public static void RemoveKeyValue(Type serviceType)
        {
            lock (_stateLock)
            {
                _services.Remove(serviceType);
            }
        }
    }
}
