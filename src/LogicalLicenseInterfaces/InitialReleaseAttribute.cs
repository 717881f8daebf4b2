using System;
using System.Reflection;
using Agilent.SA.Utils;

namespace Agilent.SA.LogicalLicenseInterfaces
{
    /// <summary>
    /// Marks an enum flag with the firmware release in which it was first released to customers
    /// and, optionally, the earlier release in which it was first given to beta users, for example
    /// [InitialRelease("A.26.00", "A.25.50")]. A null customer release means "beta only so far".
    /// A flag without the attribute counts as always released.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class InitialReleaseAttribute : Attribute
    {
        /// <summary>
        /// Released to customers (and so to beta) in customerRelease.
        /// </summary>
        public InitialReleaseAttribute(string customerRelease)
            : this(customerRelease, null)
        {
        }

        /// <summary>
        /// Released to customers in customerRelease and to beta in betaRelease; either may be null.
        /// </summary>
        public InitialReleaseAttribute(string customerRelease, string betaRelease)
        {
            CustomerRelease = ToFwRev(customerRelease);
            BetaRelease = ToFwRev(betaRelease);
        }

        /// <summary>
        /// The first release to customers, or null if not released to customers.
        /// </summary>
        public FwRev CustomerRelease { get; private set; }

        /// <summary>
        /// The first release to beta users as given, or null if none was given.
        /// </summary>
        public FwRev BetaRelease { get; private set; }

        /// <summary>
        /// The first release in which beta users have the flag: the earlier of the beta and the
        /// customer release, or null if neither is given.
        /// </summary>
        public FwRev FirstBetaRelease
        {
            get
            {
                if (BetaRelease == null)
                {
                    return CustomerRelease;
                }
                if (CustomerRelease == null)
                {
                    return BetaRelease;
                }
                return BetaRelease.CompareTo(CustomerRelease) <= 0 ? BetaRelease : CustomerRelease;
            }
        }

        /// <summary>
        /// True if the flag is released to customers at or before release.
        /// </summary>
        public bool IsCustomerReleased(FwRev release)
        {
            return CustomerRelease != null && CustomerRelease.CompareTo(release) <= 0;
        }

        /// <summary>
        /// True if the flag is released to beta users (or customers) at or before release.
        /// </summary>
        public bool IsBetaReleased(FwRev release)
        {
            FwRev first = FirstBetaRelease;
            return first != null && first.CompareTo(release) <= 0;
        }

        public override string ToString()
        {
            return string.Format("Customer={0}, Beta={1}",
                CustomerRelease == null ? "<none>" : CustomerRelease.VersionText,
                BetaRelease == null ? "<none>" : BetaRelease.VersionText);
        }

        #region Lookups on enum values
        /// <summary>
        /// The attribute on the enum field that has the given value, or null if no such field has
        /// one. Where several names share the value, the first one with an attribute counts.
        /// </summary>
        public static InitialReleaseAttribute GetAttribute(Enum value)
        {
            if (value == null)
            {
                return null;
            }
            ulong bits = ToBits(value);
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (ToBits(field.GetValue(null)) != bits)
                {
                    continue;
                }
                InitialReleaseAttribute attribute = field.GetCustomAttribute<InitialReleaseAttribute>(false);
                if (attribute != null)
                {
                    return attribute;
                }
            }
            return null;
        }

        /// <summary>
        /// The first release in which beta users (or customers) have the flag, or null if the flag
        /// has no InitialReleaseAttribute.
        /// </summary>
        public static FirmwareVersionIdentifier GetBetaRelease(Enum value)
        {
            InitialReleaseAttribute attribute = GetAttribute(value);
            return attribute == null ? null : attribute.FirstBetaRelease;
        }

        /// <summary>
        /// The OR of all flags of TEnum released to customers at or before release (null: the
        /// running firmware).
        /// </summary>
        public static TEnum GetCustomerFeatureMask<TEnum>(FwRev release = null) where TEnum : struct
        {
            FwRev rev = release ?? FwRev.GetSystemFwRev();
            return GetFeatureMask<TEnum>(attribute => attribute.IsCustomerReleased(rev));
        }

        /// <summary>
        /// The OR of all flags of TEnum released to beta users (or customers) at or before release
        /// (null: the running firmware).
        /// </summary>
        public static TEnum GetBetaFeatureMask<TEnum>(FwRev release = null) where TEnum : struct
        {
            FwRev rev = release ?? FwRev.GetSystemFwRev();
            return GetFeatureMask<TEnum>(attribute => attribute.IsBetaReleased(rev));
        }
        #endregion

        #region Implementation
        private static FwRev ToFwRev(string versionText)
        {
            return string.IsNullOrWhiteSpace(versionText) ? null : new FwRev(versionText);
        }

        /// <summary>
        /// ORs the fields of TEnum that count as released. A single-bit field counts by its own
        /// attribute (none: released). A field of several bits counts by its attribute when it has
        /// one; without one it adds only the bits that no single-bit field names, since the others
        /// are decided by their own fields. Zero fields add nothing.
        /// </summary>
        private static TEnum GetFeatureMask<TEnum>(Func<InitialReleaseAttribute, bool> isReleased) where TEnum : struct
        {
            Type enumType = typeof(TEnum);
            if (!enumType.IsEnum)
            {
                throw new ArgumentException(string.Format("{0} is not an enum type.", enumType.FullName), "TEnum");
            }

            FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
            ulong singleBits = 0;
            foreach (FieldInfo field in fields)
            {
                ulong bits = ToBits(field.GetValue(null));
                if (IsSingleBit(bits))
                {
                    singleBits |= bits;
                }
            }

            ulong mask = 0;
            foreach (FieldInfo field in fields)
            {
                ulong bits = ToBits(field.GetValue(null));
                if (bits == 0)
                {
                    continue;
                }
                InitialReleaseAttribute attribute = field.GetCustomAttribute<InitialReleaseAttribute>(false);
                if (attribute != null)
                {
                    if (isReleased(attribute))
                    {
                        mask |= bits;
                    }
                }
                else if (IsSingleBit(bits))
                {
                    mask |= bits;
                }
                else
                {
                    mask |= bits & ~singleBits;
                }
            }
            return FromBits<TEnum>(mask);
        }

        private static bool IsSingleBit(ulong bits)
        {
            return bits != 0 && (bits & (bits - 1)) == 0;
        }

        /// <summary>
        /// The bits of an enum value of any underlying type (signed values sign-extended).
        /// </summary>
        private static ulong ToBits(object value)
        {
            switch (Convert.GetTypeCode(value))
            {
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return unchecked((ulong)Convert.ToInt64(value));
                default:
                    return Convert.ToUInt64(value);
            }
        }

        private static TEnum FromBits<TEnum>(ulong bits) where TEnum : struct
        {
            switch (Type.GetTypeCode(Enum.GetUnderlyingType(typeof(TEnum))))
            {
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return (TEnum)Enum.ToObject(typeof(TEnum), unchecked((long)bits));
                default:
                    return (TEnum)Enum.ToObject(typeof(TEnum), bits);
            }
        }
        #endregion
    }
}
