using System;

namespace Agilent.SA.LicenseCommonInterfaces
{
    /// <summary>
    /// Identifies a physical license by feature and version, written "feature:version". The
    /// version "*" matches any version.
    /// </summary>
    public class PhysicalLicenseKey : IComparable<PhysicalLicenseKey>
    {
        public const string AnyVersion = "*";

        private readonly string _feature;
        private readonly PhysicalLicenseVersion _version;

        public PhysicalLicenseKey(string feature, string version)
        {
            _feature = feature == null ? string.Empty : feature.Trim();
            _version = new PhysicalLicenseVersion(version);
        }

        /// <summary>
        /// Reads a key from its text. With <paramref name="featureOnly"/> the whole text is the
        /// feature and the key matches any version; otherwise "feature:version", where a missing
        /// version also matches any version.
        /// </summary>
        public PhysicalLicenseKey(string keyText, bool featureOnly)
        {
            keyText = keyText ?? string.Empty;
            int colon = featureOnly ? -1 : keyText.LastIndexOf(':');
            _feature = (colon < 0 ? keyText : keyText.Substring(0, colon)).Trim();
            _version = new PhysicalLicenseVersion(colon < 0 ? AnyVersion : keyText.Substring(colon + 1));
        }

        public string Feature
        {
            get { return _feature; }
        }

        public PhysicalLicenseVersion Version
        {
            get { return _version; }
        }

        public string VersionText
        {
            get { return _version.VersionText; }
        }

        public double VersionAsDouble
        {
            get { return _version.VersionAsDouble; }
        }

        public DateTime VersionAsDate
        {
            get { return PhysicalLicenseVersion.VersionStringToDate(_version.VersionText); }
        }

        public bool MatchAnyVersion
        {
            get { return _version.VersionText == AnyVersion; }
        }

        /// <summary>
        /// Orders by feature, then by version.
        /// </summary>
        public int CompareTo(PhysicalLicenseKey other)
        {
            if (other == null)
            {
                return 1;
            }

            int result = string.CompareOrdinal(_feature, other._feature);
            return result != 0 ? result : _version.CompareTo(other._version);
        }

        public override string ToString()
        {
            return _feature + ":" + _version.VersionText;
        }
    }
}
