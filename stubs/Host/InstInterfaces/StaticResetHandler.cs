// Stand-in for the instrument application's registry of static-state resets (Agilent.SA.InstInterfaces).
using System;
using System.Collections.Generic;

namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// Keeps the reset callbacks that classes with static state register; ResetAll calls them.
    /// </summary>
    public static class StaticResetHandler
    {
        private static readonly List<KeyValuePair<Type, Action>> _resets = new List<KeyValuePair<Type, Action>>();
        private static readonly object _stateLock = new object();

        /// <summary>
        /// Keeps resetAction for owner. Registering the same owner and action again keeps one entry.
        /// </summary>
        public static void Register(Type owner, Action resetAction)
        {
            var entry = new KeyValuePair<Type, Action>(owner, resetAction);
            lock (_stateLock)
            {
                if (!_resets.Contains(entry))
                {
                    _resets.Add(entry);
                }
            }
        }

        /// <summary>
        /// Calls every registered reset, in registration order. The registrations are kept.
        /// </summary>
        public static void ResetAll()
        {
            KeyValuePair<Type, Action>[] resets;
            lock (_stateLock)
            {
                resets = _resets.ToArray();
            }
            foreach (var entry in resets)
            {
                entry.Value();
            }
        }
    }
}
