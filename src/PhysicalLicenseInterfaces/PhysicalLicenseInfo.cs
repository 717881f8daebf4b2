using System;
using System.Text;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenses;

namespace Agilent.SA.PhysicalLicenseInterfaces
{
    /// <summary>
    /// An immutable snapshot of a physical license, as sent with its change notifications. The
    /// feature template and resolved fields are looked up on first use, the same way the
    /// license itself does.
    /// </summary>
    public class PhysicalLicenseInfo : IPhysicalLicenseInfo
    {
        private readonly PhysicalLicenseKey _key;
        private IPhysLicFeatureTemplateData _templateData;
        private IPhysLicFeatureResolvedData _featureData;

        /// <param name="licenseKey">the key string of the installed license, if known</param>
        /// <param name="feature">feature that is licensed</param>
        /// <param name="id">id of the feature's template</param>
        /// <param name="version">version that is licensed</param>
        /// <param name="status">state of the license</param>
        /// <param name="expirationDate">expiration date text; empty when it does not expire</param>
        /// <param name="description">license description</param>
        /// <param name="transportable">whether the license can move between instruments</param>
        /// <param name="enablesUI">types of UI enabled</param>
        /// <param name="enhancementLevel">level of enhancements enabled</param>
        public PhysicalLicenseInfo(string licenseKey, string feature, string id, string version,
            PhysicalLicenseState status, string expirationDate, string description, bool transportable,
            EnablesUiType enablesUI, int enhancementLevel)
        {
            Feature = feature ?? string.Empty;
            Version = version ?? string.Empty;
            _key = new PhysicalLicenseKey(Feature, Version);
            State = status;
            ExpirationDate = expirationDate ?? string.Empty;
            Description = description ?? string.Empty;
            Transportable = transportable;
            EnablesUI = enablesUI;
            EnhancementLevel = enhancementLevel;
        }

        /// <summary>
        /// True for the states in which a license can be used: Available and EnabledInUse.
        /// </summary>
        public static bool IsAnActiveState(PhysicalLicenseState state)
        {
            return (state == PhysicalLicenseState.Available) || (state == PhysicalLicenseState.EnabledInUse);
        }

        public string ExpirationDate { get; private set; }

        public bool Transportable { get; private set; }

        public string Feature { get; private set; }

        public string Version { get; private set; }

        public PhysicalLicenseKey Key
        {
            get { return _key; }
        }

        public string Description { get; private set; }

        public EnablesUiType EnablesUI { get; private set; }

        public HwAccessAllowedType EnablesHwAccess
        {
            get { return FeatureData.HwAccessAllowed; }
        }

        /// <summary>
        /// Always false: a snapshot does not carry bundle contents.
        /// </summary>
        public bool IsLicenseBundle
        {
            get { return false; }
        }

        /// <summary>
        /// Always false: a snapshot does not carry bundle contents.
        /// </summary>
        public bool IsModelBasedBundle
        {
            get { return false; }
        }

        public PhysicalLicenseState State { get; private set; }

        public bool IsActiveState
        {
            get { return IsAnActiveState(State); }
        }

        public int EnhancementLevel { get; private set; }

        public IPhysLicFeatureTemplateData TemplateData
        {
            get
            {
                if (_templateData == null)
                {
                    _templateData = FeatureToFeatureData.Instance.FindFeature(Feature);
                }
                return _templateData;
            }
        }

        public IPhysLicFeatureResolvedData FeatureData
        {
            get
            {
                if (_featureData == null)
                {
                    _featureData = TemplateData.ResolveFields(Feature);
                }
                return _featureData;
            }
        }

        /// <summary>
        /// For example "N9099B-P03:1.000 - 'desc', Group=P03, State=Available, Minor Enh=2".
        /// </summary>
        public string StateSummary
        {
            get
            {
                var sb = new StringBuilder();
                sb.AppendFormat("{0}:{1} - '{2}'", Feature, Version, Description);
                sb.AppendFormat(", Group={0}", TemplateData == null ? "<null>" : TemplateData.LicenseGroupId);
                sb.AppendFormat(", State={0}", State);
                if (!string.IsNullOrEmpty(ExpirationDate))
                {
                    sb.AppendFormat(", exp={0}", ExpirationDate);
                }
                if (EnablesUI != EnablesUiType.None)
                {
                    sb.AppendFormat(", UI={0}", EnablesUI);
                }
                if (EnhancementLevel > 0)
                {
                    sb.AppendFormat(", Minor Enh={0}", EnhancementLevel == int.MaxValue ? "Max" : EnhancementLevel.ToString());
                }
                if (Transportable)
                {
                    sb.Append(", Transportable");
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Orders by key: feature, then version.
        /// </summary>
        public int CompareTo(IPhysicalLicenseId other)
        {
            return other == null ? 1 : Key.CompareTo(other.Key);
        }

        /// <returns>"feature:version"</returns>
        public override string ToString()
        {
            return string.Format("{0}:{1}", Feature, Version);
        }
    }
}
