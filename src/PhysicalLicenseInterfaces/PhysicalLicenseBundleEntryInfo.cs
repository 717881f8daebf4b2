using System;
using System.Text;
using Agilent.SA.LicenseCommonInterfaces;

namespace Agilent.SA.PhysicalLicenseInterfaces
{
    /// <summary>
    /// One feature a license bundle enables: feature and version, description, the OS it is
    /// available on, and whether it is a hardware option. Entries order by key, so a bundle holds
    /// each feature:version once.
    /// </summary>
    public class PhysicalLicenseBundleEntryInfo : IComparable<PhysicalLicenseBundleEntryInfo>
    {
        private string _feature;
        private string _version;
        private PhysicalLicenseKey _key;
        private readonly string _description;
        private readonly PhysicalLicenseOS _requiredOS;
        private readonly bool _isHwFeature;

        /// <param name="feature">the bundled feature, for example "N9099B-P03"; for a model-based
        /// bundle the application number without its model prefix, for example "9060A-2FP"</param>
        /// <param name="version">the bundled version; "*" takes the version of the bundle</param>
        /// <param name="description">description of the bundled feature</param>
        /// <param name="requiredOS">the OS the entry is available on; None means no requirement</param>
        /// <param name="isHwFeature">true for a hardware option of the instrument</param>
        public PhysicalLicenseBundleEntryInfo(string feature, string version = PhysicalLicenseKey.AnyVersion,
            string description = null, PhysicalLicenseOS requiredOS = PhysicalLicenseOS.All, bool isHwFeature = false)
        {
            if (feature == null)
            {
                throw new ArgumentNullException("feature");
            }
            _feature = feature.Trim();
            _version = string.IsNullOrWhiteSpace(version) ? PhysicalLicenseKey.AnyVersion : version.Trim();
            _key = new PhysicalLicenseKey(_feature, _version);
            _description = description == null ? string.Empty : description.Trim();
            _requiredOS = requiredOS;
            _isHwFeature = isHwFeature;
        }

        public string Feature
        {
            get { return _feature; }
        }

        public PhysicalLicenseKey Key
        {
            get { return _key; }
        }

        /// <summary>
        /// True for a hardware option of the instrument; such entries make up the bundle's
        /// BundledHwLicenses.
        /// </summary>
        public bool IsHwFeature
        {
            get { return _isHwFeature; }
        }

        /// <summary>
        /// True when the required OS includes the running OS; None counts as no requirement.
        /// </summary>
        public bool AvailableOnThisOS
        {
            get { return (_requiredOS == PhysicalLicenseOS.None) || PhysicalLicenseEnumUtil.AreAnySet(_requiredOS, PhysicalLicenseEnumUtil.CurrentOS); }
        }

        /// <summary>
        /// A copy of this entry.
        /// </summary>
        public PhysicalLicenseBundleEntryInfo Clone()
        {
            return new PhysicalLicenseBundleEntryInfo(_feature, _version, _description, _requiredOS, _isHwFeature);
        }

        /// <summary>
        /// A copy of this entry with another version, for example the bundle's version for a "*" entry.
        /// </summary>
        public PhysicalLicenseBundleEntryInfo Clone(string versionText)
        {
            return new PhysicalLicenseBundleEntryInfo(_feature, versionText, _description, _requiredOS, _isHwFeature);
        }

        /// <summary>
        /// Puts the model's application prefix in front of the feature, for example "N" makes
        /// "9060A-2FP" into "N9060A-2FP". Hardware options are named by the model itself and stay
        /// as they are. Changes the order of the entry, so call it only before the entry joins a bundle.
        /// </summary>
        public void AddModelIdentifier(string prefix)
        {
            if (_isHwFeature || string.IsNullOrEmpty(prefix))
            {
                return;
            }
            _feature = prefix.Trim() + _feature;
            _key = new PhysicalLicenseKey(_feature, _version);
        }

        /// <summary>
        /// "Key[OS; HW] - desc"; the bracket appears when the OS is included or the entry is a
        /// hardware option, for example "N9099B-P03:*[All; HW] - Preamp".
        /// </summary>
        public string ToLongString(bool includeOS, bool includeDesc)
        {
            var str = new StringBuilder();
            str.Append(Key);
            if (includeOS || _isHwFeature)
            {
                str.Append("[");
                if (includeOS)
                {
                    str.Append(_requiredOS);
                }
                if (_isHwFeature)
                {
                    if (includeOS)
                    {
                        str.Append("; ");
                    }
                    str.Append("HW");
                }
                str.Append("]");
            }
            if (includeDesc)
            {
                str.AppendFormat(" - {0}", _description);
            }
            return str.ToString();
        }

        /// <summary>
        /// Orders by key: feature, then version.
        /// </summary>
        public int CompareTo(PhysicalLicenseBundleEntryInfo other)
        {
            return other == null ? 1 : _key.CompareTo(other._key);
        }

        /// <returns>"feature:version"</returns>
        public override string ToString()
        {
            return _key.ToString();
        }
    }
}
