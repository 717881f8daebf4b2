// Stand-in for the instrument application's registry of static-state resets (Agilent.SA.InstInterfaces).
using System;

namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// Takes the reset callbacks that classes with static state register.
    /// </summary>
    public static class StaticResetHandler
    {
        /// <summary>
        /// Takes resetAction for owner; nothing in this stand-in resets static state, so it keeps none.
        /// </summary>
        public static void Register(Type owner, Action resetAction)
        {
        }
    }
}
