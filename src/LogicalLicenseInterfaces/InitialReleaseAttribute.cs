using System;
using System.Reflection;
using Agilent.SA.Utils;

namespace Agilent.SA.LogicalLicenseInterfaces
{
    /// <summary>
    /// Marks an enum flag with the firmware release in which it was first released to customers
    /// and, optionally, the earlier release in which beta users first had it, for example
    /// [InitialRelease("A.26.00", "A.25.50")]. A flag without the attribute counts as always released.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class InitialReleaseAttribute : Attribute
    {
        public InitialReleaseAttribute(string customerRelease, string betaRelease = null)
        {
            CustomerRelease = new FwRev(customerRelease);
            BetaRelease = betaRelease == null ? CustomerRelease : new FwRev(betaRelease);
        }

        public FwRev CustomerRelease { get; private set; }

        public FwRev BetaRelease { get; private set; }

        /// <summary>
        /// The first release in which beta users have the flag, or null when the flag has no attribute.
        /// </summary>
        public static FirmwareVersionIdentifier GetBetaRelease(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            InitialReleaseAttribute attribute = field == null ? null : field.GetCustomAttribute<InitialReleaseAttribute>();
            return attribute == null ? null : attribute.BetaRelease;
        }

        /// <summary>
        /// The flags of TEnum released to customers at or before release (null: the running firmware).
        /// </summary>
        public static TEnum GetCustomerFeatureMask<TEnum>(FwRev release = null) where TEnum : struct
        {
            return GetFeatureMask<TEnum>(release, attribute => attribute.CustomerRelease);
        }

        /// <summary>
        /// The flags of TEnum released to beta users at or before release (null: the running firmware).
        /// </summary>
        public static TEnum GetBetaFeatureMask<TEnum>(FwRev release = null) where TEnum : struct
        {
            return GetFeatureMask<TEnum>(release, attribute => attribute.BetaRelease);
        }

        private static TEnum GetFeatureMask<TEnum>(FwRev release, Func<InitialReleaseAttribute, FwRev> firstRelease) where TEnum : struct
        {
            FwRev running = release ?? FwRev.GetSystemFwRev();
            long mask = 0;
            foreach (FieldInfo field in typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                InitialReleaseAttribute attribute = field.GetCustomAttribute<InitialReleaseAttribute>();
                if ((attribute == null) || (firstRelease(attribute).CompareTo(running) <= 0))
                {
                    mask |= Convert.ToInt64(field.GetValue(null));
                }
            }
            return (TEnum)Enum.ToObject(typeof(TEnum), mask);
        }
    }
}
