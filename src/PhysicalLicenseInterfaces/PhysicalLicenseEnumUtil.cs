using System;
using System.Collections.Generic;

namespace Agilent.SA.PhysicalLicenseInterfaces
{
    /// <summary>
    /// Helpers for the physical license enums: the running OS, flag tests and flag text.
    /// </summary>
    public static class PhysicalLicenseEnumUtil
    {
        /// <summary>
        /// The OS this process runs on: Windows, else Linux (any other Unix-like OS counts as
        /// Linux, so a license never becomes unavailable for want of an OS flag).
        /// </summary>
        public static PhysicalLicenseOS CurrentOS
        {
            get { return OperatingSystem.IsWindows() ? PhysicalLicenseOS.Windows : PhysicalLicenseOS.Linux; }
        }

        /// <summary>
        /// True when <paramref name="value"/> and <paramref name="mask"/> share at least one flag.
        /// </summary>
        public static bool AreAnySet(PhysicalLicenseOS value, PhysicalLicenseOS mask)
        {
            return (value & mask) != PhysicalLicenseOS.None;
        }

        /// <summary>
        /// The set flags joined by '|', for example "Embedded|Host"; "None" when no flag is set.
        /// Bits without a name are shown as one hexadecimal number at the end.
        /// </summary>
        public static string EnumToOrString(this HwAccessAllowedType value)
        {
            if (value == HwAccessAllowedType.None)
            {
                return HwAccessAllowedType.None.ToString();
            }

            var names = new List<string>();
            int rest = (int)value;
            foreach (HwAccessAllowedType flag in Enum.GetValues(typeof(HwAccessAllowedType)))
            {
                int bits = (int)flag;
                // Only single-bit values are named, so a combined value never hides its parts.
                if ((bits != 0) && ((bits & (bits - 1)) == 0) && ((rest & bits) != 0))
                {
                    names.Add(flag.ToString());
                    rest &= ~bits;
                }
            }
            if (rest != 0)
            {
                names.Add(string.Format("0x{0:X}", rest));
            }
            return string.Join("|", names);
        }
    }
}
