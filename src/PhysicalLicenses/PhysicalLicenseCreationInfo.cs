/*
 * Carries everything needed to create one physical license: a trimmed feature and version, the key
 * built from them, the description, required OS, UI flags and an enhancement-level table.
 * CreateInstance turns it into a license object. MergeDefinition combines two definitions of the
 * same feature and version. The comparison methods order instances by Key, and the string helpers
 * format the same fields for traces and display. Feature template data is looked up once in the
 * constructor; the resolved data is computed on first access and then cached.
 */
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using System;
using System.Diagnostics;
using System.Security.Permissions;
using System.Text;

namespace Agilent.SA.PhysicalLicenses
{
    public class PhysicalLicenseCreationInfo : IPhysicalLicenseCreationInfo
    {
        /// <summary>
        /// Public key used by the StrongNameIdentityPermission demands in this assembly's bundle
        /// classes.
        /// </summary>
        internal const string Pub_Key = "002400000480000094000000060200000024000052534131000400000100010009CC3AB8C381230F123E1F483D3AC8483AB6755F7DA0B0567F88450FF10CB8BC9F77A7755C624CE3A0D7298CE6ABE2B63E0F2A05B6FBEAA719850978599F0C3D9854E51DDD8D91C954DB1EAE2C3A172F8598E4F7C91AC36B55619A0DABDD3C2615E93E98306634960D5FE11D09E0C7658A82F6C7423988896C6990B4E1CBDAA8";

        #region Private Data Members

        private string _feature;
        private string _version;
        private PhysicalLicenseKey _key;
        private string _description;
        private string _descriptionSuffix;
        private PhysicalLicenseOS _requiredOS;
        private EnablesUiType _enablesUI;
        private EnhancementVersionToLevelTable _enhancementLevel;
        private IPhysLicFeatureTemplateData _identifier;
        private IPhysLicFeatureResolvedData _featureData;
        #endregion

        #region Constructors
        public PhysicalLicenseCreationInfo(string feature, string version, string description,
            EnablesUiType enablesUI = EnablesUiType.None, PhysicalLicenseOS requiredOs = PhysicalLicenseOS.All,
            EnhancementVersionToLevelTable enhancementLevel = null)
            : this(feature, version, description, null, enablesUI, requiredOs, enhancementLevel)
        {
        }

        public PhysicalLicenseCreationInfo(string feature, string version, string description, string descriptionSuffix,
            EnablesUiType enablesUI = EnablesUiType.None, PhysicalLicenseOS requiredOs = PhysicalLicenseOS.All,
            EnhancementVersionToLevelTable enhancementLevel = null)
        {
            // feature must not be null, since it is trimmed; a null version or description becomes
            // an empty string. The key is built from the trimmed values.
            _feature = feature.Trim();
            _version = version == null ? string.Empty : version.Trim();
            _key = new PhysicalLicenseKey(_feature, _version);
            _description = description == null ? string.Empty : description.Trim();
            _descriptionSuffix = descriptionSuffix;
            _requiredOS = requiredOs;
            _enablesUI = enablesUI;
            // Without a table, a "default" table with level 0 is used, so EnhancementLevel is
            // never null.
            _enhancementLevel = enhancementLevel ?? new EnhancementVersionToLevelTable("default", 0);
            _identifier = FeatureToFeatureData.Instance.FindFeature(feature);
        }

        #endregion

        #region IPhysicalLicenseCreationInfo Members

        public virtual bool MergeDefinition(IPhysicalLicenseCreationInfo other)
        {
            bool result = false;
            // A rejected merge leaves this object untouched and reports no change.
            if (!IsValidForMerge(other))
            {
                return result;
            }

            // The enhancement table merge runs first, and its own change report feeds the result.
            if (EnhancementLevel.Merge(other.EnhancementLevel, PhysicalLicenseFactoryBase.DebugSwitch.TraceVerbose))
            {
                result = true;
            }

            var sb = new StringBuilder();
            // EnablesUI and RequiredOS are only combined when the other definition is a bundle
            // create info. For any other kind, only the enhancement table is merged.
            var otherInst = other as PhysicalLicenseBundleCreateInfo;
            if (otherInst != null)
            {
                // The flags are combined with bitwise OR, so a merge can only add flags. The test
                // is true only when the other side contributes a flag this one lacks.
                if ((_enablesUI | otherInst.EnablesUI) != _enablesUI)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(string.Format("EnablesUI from '{0}' to", _enablesUI));
                    result = true;
                    _enablesUI = _enablesUI | otherInst.EnablesUI;
                    sb.Append(string.Format("'{0}'", _enablesUI));
                }

                if ((_requiredOS | otherInst._requiredOS) != _requiredOS)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(string.Format("RequiredOS from '{0}' to", _requiredOS));
                    result = true;
                    _requiredOS = _requiredOS | otherInst._requiredOS;
                    sb.Append(string.Format("'{0}'", _requiredOS));
                }
            }

            // The trace only describes UI or OS changes; an enhancement-only change leaves the
            // builder empty and nothing is written here.
            if (result && (sb.Length > 0))
            {
                if (PhysicalLicenseFactoryBase.DebugSwitch.TraceVerbose)
                {
                    Trace.WriteLine(string.Format("[{0}] MergeDefinition() updated {1}", Feature, sb.ToString()), GetType().Name);
                }
            }

            return result;
        }

        public virtual IPhysicalLicense CreateInstance(Agilent.SA.LicenseHandlerInterfaces.ILicenseHandler licenseHandler, string installedLicenseVersion)
        {
            // Subclasses override this to build their own license types, such as the multi-pack
            // license.
            return new PhysicalLicenseBaseEx(licenseHandler, this, installedLicenseVersion);
        }

        #endregion

        #region Protected Members

        protected virtual bool IsValidForMerge(IPhysicalLicBaseInfo other)
        {
            // Feature and Version must match exactly, using ordinal string equality. The other
            // object must also be a PhysicalLicenseCreationInfo, not just any implementation of
            // the interface.
            if (other.Feature != Feature)
            {
                return false;
            }

            if (other.Version != Version)
            {
                return false;
            }

            var plci = other as PhysicalLicenseCreationInfo;
            if (plci == null)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region IPhysicalLicenseId Members

        public string Feature
        {
            get { return _feature; }
        }

        public string Version
        {
            get { return _version; }
        }

        public PhysicalLicenseKey Key
        {
            get { return _key; }
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            if (obj is IPhysicalLicenseId)
            {
                var other = obj as IPhysicalLicenseId;
                return CompareTo(other);
            }
            else if (obj is string)
            {
                // A string is parsed into a PhysicalLicenseKey, and the keys are compared, so a
                // creation info can be compared against a raw license specifier.
                var otherKey = new PhysicalLicenseKey(obj as string, false);
                return Key.CompareTo(otherKey);

            }

            // Any other type, including null, makes this instance sort before it.
            return -1;
        }

        #endregion

        #region IComparable<IPhysicalLicenseId> Members

        public int CompareTo(IPhysicalLicenseId other)
        {
            return Key.CompareTo(other.Key);
        }

        #endregion

        #region IPhysicalLicBaseInfo Members

        public string Description
        {
            // The suffix is appended directly with no separator, so any spacing must be part of
            // the suffix itself.
            get { return string.IsNullOrEmpty(_descriptionSuffix) ? _description : _description + _descriptionSuffix; }
        }

        public virtual bool IsLicenseBundle
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsModelBasedBundle
        {
            get
            {
                return false;
            }
        }

        public bool AvailableOnThisOS
        {
            // PhysicalLicenseOS.None is treated as "no restriction" and is available everywhere.
            // Otherwise at least one flag must be shared with the current OS; the default, All, is
            // tested the same way.
            get { return (_requiredOS == PhysicalLicenseOS.None) || PhysicalLicenseEnumUtil.AreAnySet(_requiredOS, PhysicalLicenseEnumUtil.CurrentOS); }
        }

        public HwAccessAllowedType EnablesHwAccess
        {
            get; private set;
        }

        public EnablesUiType EnablesUI
        {
            get { return _enablesUI; }
        }
        public EnhancementVersionToLevelTable EnhancementLevel
        {
            get { return _enhancementLevel; }
        }

        public virtual string StateSummary
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("{0}:{1} - '{2}'", _feature, _version, _description);

                if (IsLicenseBundle)
                {
                    builder.Append(", Bundle");
                }

                if (_enablesUI != EnablesUiType.None)
                {
                    builder.AppendFormat(", UI={0}", _enablesUI);
                }

                // The enhancement part appears only when the table has entries or a default level
                // above zero, so the constructor's fallback table adds nothing.
                if ((_enhancementLevel.Count > 0) || (_enhancementLevel.DefaultLevel > 0))
                {
                    builder.Append(string.Format(", Enh={{{0}}}", _enhancementLevel.ToString()));
                }

                return builder.ToString();
            }
        }

        public IPhysLicFeatureTemplateData TemplateData
        {
            get { return _identifier; }
        }

        public IPhysLicFeatureResolvedData FeatureData
        {
            get
            {
                // Resolved on first access and then cached; TemplateData is the lookup made in the
                // constructor.
                if (_featureData == null)
                {
                    _featureData = TemplateData.ResolveFields(Feature);
                }

                return _featureData;
            }
        }

        #endregion

        public override string ToString()
        {
            return string.Format("{0} - {1}; Level: {2}", Key, Description, _enhancementLevel.GetLevelSummary());
        }

        public string ToLongString(bool includeOS = true, bool includeDesc = true, bool includeEnhLevel = true)
        {
            var str = new StringBuilder();
            str.Append(Key);
            // Brackets appear only when the OS or the level is shown. Examples: with the defaults
            // the result is "Key[OS; Level: summary] - Description". With includeOS false and
            // includeEnhLevel false it is "Key - Description". With includeDesc false it ends at
            // the closing bracket.
            if (includeOS || includeEnhLevel)
            {
                str.Append("[");
            }

            if (includeOS)
            {
                str.Append(_requiredOS);
            }

            if (includeEnhLevel)
            {
                if (includeOS)
                {
                    str.Append("; ");
                }

                str.Append("Level: ");
                str.Append(_enhancementLevel.GetLevelSummary());
            }

            if (includeOS || includeEnhLevel)
            {
                str.Append("]");
            }

            if (includeDesc)
            {
                str.AppendFormat(" - {0}", Description);
            }

            return str.ToString();
        }
    }
}
