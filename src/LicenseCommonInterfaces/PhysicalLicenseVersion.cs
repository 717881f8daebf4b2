using System;
using System.Globalization;

namespace Agilent.SA.LicenseCommonInterfaces
{
    /// <summary>
    /// The version of a physical license as its text, such as "1.000" or the dated "2023.0615".
    /// Versions order by number where both are numbers, else by text.
    /// </summary>
    public class PhysicalLicenseVersion : IComparable<PhysicalLicenseVersion>
    {
        private readonly string _versionText;

        public PhysicalLicenseVersion(string versionText)
        {
            _versionText = versionText == null ? string.Empty : versionText.Trim();
        }

        /// <summary>
        /// The version of a feature that has no version of its own.
        /// </summary>
        public const string DefaultVersion = "1.000";

        /// <summary>
        /// Copies <paramref name="other"/>; a null version copies as the default version.
        /// </summary>
        public PhysicalLicenseVersion(PhysicalLicenseVersion other)
            : this(other == null ? DefaultVersion : other._versionText)
        {
        }

        public string VersionText
        {
            get { return _versionText; }
        }

        /// <summary>
        /// The version as a number, or 0 when the text is no number.
        /// </summary>
        public double VersionAsDouble
        {
            get
            {
                double result;
                return double.TryParse(_versionText, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0.0;
            }
        }

        /// <summary>
        /// A dated version "yyyy.MMdd" (more digits may follow) as its date; any other version
        /// gives DateTime.MinValue.
        /// </summary>
        public static DateTime VersionStringToDate(string version)
        {
            DateTime result;
            if ((version != null) && (version.Length >= 9) &&
                DateTime.TryParseExact(version.Trim().Substring(0, 9), "yyyy.MMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            return DateTime.MinValue;
        }

        public int CompareTo(PhysicalLicenseVersion other)
        {
            if (other == null)
            {
                return 1;
            }

            double mine, theirs;
            if (double.TryParse(_versionText, NumberStyles.Float, CultureInfo.InvariantCulture, out mine) &&
                double.TryParse(other._versionText, NumberStyles.Float, CultureInfo.InvariantCulture, out theirs))
            {
                return mine.CompareTo(theirs);
            }
            return string.CompareOrdinal(_versionText, other._versionText);
        }

        public override string ToString()
        {
            return _versionText;
        }
    }
}
