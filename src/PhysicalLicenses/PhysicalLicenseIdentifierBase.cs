/*
 * Abstract template for license feature identifiers. Each subclass declares which parts a feature
 * string uses (prefix, base id, hw access, generation, tier, option), and ResolveFields turns a
 * concrete feature into a PhysLicFeatureResolvedData. The instrument model number is shared static
 * state: it is read lazily from the configuration service and cached. Wildcard characters in ids
 * are replaced by the full number, its base or its generation. Group id, support-contract rules,
 * summary, ordering and equality live here. CreateUnknownPhysicalLicenseIdentifier sorts feature
 * strings without a predefined template into hardware option, application or as-is identifiers and
 * marks them not predefined.
 */
using Keysight.SA.InstConfInterfaces;
using Agilent.SA.InstInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using System;
using System.Linq;
using System.Text;

namespace Agilent.SA.PhysicalLicenses
{
	public abstract class PhysicalLicenseIdentifierBase : IPhysLicFeatureTemplateData
    {
        #region Constants

        /// <summary>
        /// "+" marks a hw access part read from the feature, and "*" marks a dynamic prefix.
        /// ReplaceModelWildards replaces "#", "$" and "@" with the model base, the full model
        /// number and the model generation.
        /// </summary>
        public const string HwAccessTypeWildcard = "+";

        public const string PrefixWildcard = "*";

        public const string ModelBaseWildcard = "#";

        public const string ModelFullWildcard = "$";

        public const string ModelGenerationWildcard = "@";
        #endregion Constants

        #region Private Members
        private LicenseSpecialGroupEnum _licenseSpecialGroup;

        /// <summary>
        /// Shared by all identifiers and cached after the first successful read; nothing is cached
        /// while the configuration service is missing, so later reads try again.
        /// </summary>
        private static string _modelNumber;

        private const string InvalidModelNumber = "<invalid number>";

        public abstract bool PrefixIsDynamic { get; }
        public abstract bool UsesGeneration { get; }
        public abstract bool UsesHwAccessType { get; }
        public abstract bool HwAccessTypeIsDynamic { get; }
        public abstract bool UsesOption { get; }
        public abstract bool UsesPrefix { get; }
        public abstract bool UsesStandardOptions { get; }
        public abstract bool UsesTier { get; }
        public abstract bool IsSoftwareLicense { get; }
        #endregion Private Members

        //===============================================================================
        //  Description:
        //  A base class to hold parsed License Feature Ids
        //
        //
        //  History:
        //===============================================================================
        #region Constructor

        protected PhysicalLicenseIdentifierBase(string id, LicenseSpecialGroupEnum licenseSpecialGroup)
        {
            // Null or whitespace ids become empty, so the Trim and Replace below cannot fail and
            // ID is never null.
            if (string.IsNullOrWhiteSpace(id))
            {
                id = string.Empty;
            }
            // Wildcards are replaced using the model number known at construction; the resulting
            // ID drives equality, hashing and ordering.
            ID = ReplaceModelWildards(id.Trim());
            this._licenseSpecialGroup = licenseSpecialGroup;
        }
        #endregion

        #region Properties

        public string ID { get; private set; }

        // normally just the ID, but if it is a Special group like demobundle, than it is different
        public string LicenseGroupId
        {
            get
            {
                // Every identifier in a special group gets the group's enum name as its group id,
                // so they all collapse into one group, for example "DemoBundle".
                return (LicenseSpecialGroup == LicenseSpecialGroupEnum.None)
                    ? this.GetLicenseGroupId() : this._licenseSpecialGroup.ToString();
            }
        }

        // every app license (recognizable) can be SC capable
        public virtual bool IsSupportContractCapable
        {
            get
            {
                // Capable only when the license is software, uses a generation, and that
                // generation is in UsesEndOfSupportGenerationList; several subclasses override
                // this with a constant.
                if (!IsSoftwareLicense)
                {
                    return false;
                }

                if (!this.UsesGeneration)
                {
                    return false;
                }
                return PhysLicNamingConventions.UsesEndOfSupportGenerationList.Contains(this.Generation);
            }
        }

        public abstract string BaseId { get; }

        public abstract string Generation { get; }

        public abstract string HwAccessType { get; }

        public abstract string Option { get; }

        public abstract string Prefix { get; }

        public abstract string Tier { get; }
        public LicenseSpecialGroupEnum LicenseSpecialGroup
        {
            get
            {
                return this._licenseSpecialGroup;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Unlike the resolved record's summary, this one shows ID and group id and renders null,
        /// empty and whitespace values through ToDisplayString. It always ends with StdOps and
        /// PreDef as Y or N, plus the SW support part for software licenses.
        /// </summary>
        public virtual string Summary
        {
            get
            {
                var builder = new StringBuilder();
                builder.AppendFormat("ID={0}", ToDisplayString(this.ID));
                builder.AppendFormat(", LicGroupId={0}", ToDisplayString(this.LicenseGroupId));
                if (this.UsesPrefix)
                {
                    builder.AppendFormat(", Prefix={0}", ToDisplayString(this.Prefix));
                }
                builder.AppendFormat(", BaseId={0}", ToDisplayString(this.BaseId));
                if (this.UsesHwAccessType)
                {
                    builder.AppendFormat(", HwAccess={0}", (string.IsNullOrEmpty(this.HwAccessType)) ? "<blank>" : this.HwAccessType);
                }
                if (this.UsesGeneration)
                {
                    builder.AppendFormat(", Gen={0}", ToDisplayString(this.Generation));
                }
                if (this.UsesOption)
                {
                    builder.AppendFormat(", Opt={0}", ToDisplayString(this.Option));
                }
                if (this.UsesTier)
                {
                    builder.AppendFormat(", Tier={0}", ToDisplayString(this.Tier));
                }
                builder.AppendFormat(", StdOps={0}", (this.UsesStandardOptions) ? "Y" : "N");
                builder.AppendFormat(", PreDef={0}", (this.IsPredefined) ? "Y" : "N");
                if (IsSoftwareLicense)
                {
                    builder.AppendFormat(", SW:{0}Support", (IsSupportContractCapable) ? "" : "No");
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// The template supplies the pattern and feature supplies the concrete text. Example: with
        /// prefix "Q", base id "123", and hw access dynamic, feature "Q123XYZ" leaves "XYZ" to
        /// match against the hw access keys. A dynamic prefix needs a non-empty feature. A dynamic
        /// hw access needs a feature at least as long as prefix plus base id, otherwise Substring
        /// throws.
        /// </summary>
        public virtual IPhysLicFeatureResolvedData ResolveFields(string feature)
        {
            var featurePrefix = string.Empty;
            if (this.UsesPrefix)
            {
                featurePrefix = (PrefixIsDynamic)
                    ? feature.Substring(0, 1)
                    : Prefix;
            }

            // BaseId is already wildcard-free in the provided subclasses; this second pass also
            // covers subclasses that return raw text.
            var featureBaseId = ReplaceModelWildards(this.BaseId);

            var hwAccessTypeValue = string.Empty;
            var featureGeneration = Generation;
            if (UsesGeneration)
            {
                // A "@" generation becomes the model generation, for example the last character of
                // the model number.
                featureGeneration = (Generation == ModelGenerationWildcard)
                    ? ModelGeneration
                    : Generation;
            }
            if (UsesHwAccessType)
            {
                if (HwAccessTypeIsDynamic)
                {
                    // The rest of the feature after the prefix and base id; characters past the
                    // matched key are dropped.
                    string imputedHwAccessType = feature.Substring(featurePrefix.Length + featureBaseId.Length);
                    // in AHS, the hostId part of the hw access could go on freaking forever!
                    foreach (var entry in PhysLicNamingConventions.ModelHwAccessAllowedList)
                    {
                        // The first key that case-insensitively starts the remainder wins, so list
                        // order decides between keys that share a beginning. Empty keys are
                        // skipped because every string starts with "". With no match the value
                        // stays empty.
                        if (!string.IsNullOrEmpty(entry.Key) && imputedHwAccessType.StartsWith(entry.Key, StringComparison.InvariantCultureIgnoreCase))
                        {
                            hwAccessTypeValue = entry.Key;
                            break;
                        }
                    }
                }
                else
                {
                    hwAccessTypeValue = this.HwAccessType;
                }
            }
            // Tier, option, group id and support capability come from the template unchanged; only
            // prefix, base id, generation and hw access depend on the feature.
            return new PhysLicFeatureResolvedData(feature, featurePrefix, featureBaseId, hwAccessTypeValue, featureGeneration, Tier, Option, this.UsesPrefix, this.UsesHwAccessType, UsesGeneration, this.UsesTier, this.UsesOption, this.LicenseGroupId, this.LicenseSpecialGroup, IsSoftwareLicense, IsSupportContractCapable);
        }

        /// <summary>
        /// Orders by special group first, then by ID using culture-sensitive string comparison;
        /// other must not be null.
        /// </summary>
        public int CompareTo(IPhysLicFeatureTemplateData other)
        {
            var result = 0;
            result = this.LicenseSpecialGroup.CompareTo(other.LicenseSpecialGroup);
            if (result != 0)
            {
                return result;
            }
            result = this.ID.CompareTo(other.ID);
            return result;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", this.ID, this.LicenseGroupId);
        }


        /// <summary>
        /// Equal means same special group and same ID, whatever the concrete subclass. Hashing uses
        /// only ID, so equal objects get equal hashes.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as PhysicalLicenseIdentifierBase;
            if (other == null)
            {
                return false;
            }
            return this.CompareTo(other) == 0;
        }


        public override int GetHashCode()
        {
            return this.ID.GetHashCode();
        }


        #endregion // Public Methods

        #region Protected and Private Methods

        /// <summary>
        /// Returns the "&lt;invalid number&gt;" text, without caching it, while no configuration
        /// service is registered.
        /// </summary>
        protected static string ModelNumber
        {
            get
            {
                if (string.IsNullOrEmpty(_modelNumber))
                {
                    IxSAConfiguration config = InstrumentServiceProvider.GetService<IxSAConfiguration>();
                    if (config == null)
                    {
                        return InvalidModelNumber;
                    }
                    _modelNumber = config.ModelNumber;
                }
                return _modelNumber;
            }
        }

        /// <summary>
        /// value must not be null. "$" is replaced first, then "#", then "@". Example with a model
        /// number "ABC1D": generation is "D" and base is "ABC1". "$-1" becomes "ABC1D-1", "#E"
        /// becomes "ABC1E", and "@" becomes "D".
        /// </summary>
        protected static string ReplaceModelWildards(string value)
        {
            value = value.Replace(ModelFullWildcard, ModelNumber);
            value = value.Replace(ModelBaseWildcard, ModelBase);
            value = value.Replace(ModelGenerationWildcard, ModelGeneration);
            return value;
        }

        private static string ModelBase
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber))
                {
                    return string.Empty;
                }
                // The model number minus its generation; when the generation is empty this is the
                // whole number.
                return ModelNumber.Substring(0, ModelNumber.Length - ModelGeneration.Length);
            }
        }

        private static string ModelGeneration
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber))
                {
                    return string.Empty;
                }
                var modelNumber = ModelNumber;
                // These two model numbers yield an empty generation, so "@" is removed and "#"
                // becomes the full number.
                if (modelNumber == "M90XA" || modelNumber == "PCSERNO")
                {
                    return string.Empty;
                }
                return ModelNumber.Substring(ModelNumber.Length - 1);
            }
        }

        /// <summary>
        /// Makes null, empty and whitespace-only values tell apart in summaries.
        /// </summary>
        public static string ToDisplayString(string value)
        {
            if (value == null)
            {
                return "<null>";
            }
            else if (value == string.Empty)
            {
                return "<empty>";
            }
            else if (string.IsNullOrWhiteSpace(value))
            {
                return "<white>";
            }
            return value;
        }

        protected virtual string GetLicenseGroupId()
        {
            return this.ID;
        }

        /// <summary>
        /// True by default; identifiers built by CreateUnknownPhysicalLicenseIdentifier set it
        /// false through an object initializer.
        /// </summary>
        public bool IsPredefined
        {
            get { return _isPredefined; }
            protected set { _isPredefined = value; }
        }
        private bool _isPredefined = true;

        /// <summary>
        /// A feature with exactly two dash-separated parts is tried first as a hardware option,
        /// when its base starts with the model number. Otherwise it is tried as an application
        /// license, by checking the option against the standard suffixes. Anything else, including
        /// an empty or whitespace feature, becomes an as-is identifier.
        /// </summary>
        public static IPhysLicFeatureTemplateData CreateUnknownPhysicalLicenseIdentifier(string feature)
        {
            var uldData = new PhysicalLicenseIdentifierBase.Data(feature);
            if (string.IsNullOrWhiteSpace(uldData.ID))
            {
                return new PhysicalLicenseAsIsIdentifier(string.Empty) { IsPredefined = false };
            }

            // RemoveEmptyEntries drops empty pieces, so "A--B" also splits into two parts; one
            // part or more than two skips straight to the as-is result.
            var parts = uldData.ID.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2)
            {
                // we count on baseId and option being in the proper format/pattern
                uldData.BaseId = ReplaceModelWildards(parts[0]);
                uldData.Option = parts[1];

                // if the baseId part of the key is equal to the hardware model number, assume we have a HW option
                // and handle it as such
                if (uldData.BaseId.StartsWith(ModelNumber))
                {
                    // HW options always end with dash dash option,
                    uldData.UsesOption = true;
                    // The hardware option keeps the full original ID and uses the second part as
                    // its option.
                    return new PhysicalLicenseHwOptIdentifier(uldData.ID, uldData.BaseId, uldData.Option) { IsPredefined = false };
                }
                // if it is an application who has an Standard dash suffix for the option like dashV, then recognize it as such
                var isRecognized = false;
                string firstSuffix = null;
                // The order of StdSuffixList matters: the first non-blank suffix is the canonical
                // one, and the first match ends the search.
                foreach (var stdSuffixEntry in PhysLicNamingConventions.StdSuffixList)
                {
                    // special case where the actual option doesn't HAVE a suffix at all -- reconfig it as a generic license
                    if (string.IsNullOrWhiteSpace(stdSuffixEntry.Suffix))
                    {
                        // A blank-suffix entry accepts a one-character option as an application
                        // license; longer options go on to the other entries.
                        if (uldData.Option.Length == 1)
                        {
                            SetupAsApplicationLicense(uldData);
                            isRecognized = true;
                            break;
                        }
                        continue;
                    }
                    if (string.IsNullOrEmpty(firstSuffix))
                    {
                        // very first item is supposed to be a 'V' for VXT, the standard one, track it
                        firstSuffix = stdSuffixEntry.Suffix;
                    }
                    // the option, for an app license will always end in something standard (like V or B)
                    if (uldData.Option.EndsWith(stdSuffixEntry.Suffix, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // if it is a special Case (VXT), then we need to go in an resplice the option ID with the standard V suffix in place of the VXT suffix;
                        // this is done to make sure that the REL files create with the CSV files match the RIELs hte SCPI clients send.
                        if (stdSuffixEntry.Suffix != firstSuffix)
                        {
                            // A match on a non-canonical suffix rewrites the tail of the ID.
                            // Example: ID "Q123-1XYZ" matching "XYZ" with canonical "V" becomes
                            // "Q123-1V". BaseId and Option stay as split.
                            uldData.ID = uldData.ID.Substring(0, uldData.ID.Length - stdSuffixEntry.Suffix.Length) + firstSuffix;
                        }
                        SetupAsApplicationLicense(uldData);
                        isRecognized = true;
                        break;
                    }
                }

                if (isRecognized)
                {
                    // The shorter constructor is used, so hw access is derived from a "+" in the
                    // ID, and standard options are off.
                    return new PhysicalLicenseAppIdentifier(uldData.ID, uldData.BaseId, uldData.Prefix, uldData.Generation, uldData.Tier,
                        uldData.UsesPrefix, uldData.PrefixIsDynamic, uldData.UsesGeneration, uldData.UsesTier, false) { IsPredefined = false };
                }
            }

            // Clears any partial parsing; only the ID reaches the as-is identifier.
            uldData.Reset();
            return new PhysicalLicenseAsIsIdentifier(uldData.ID) { IsPredefined = false };
        }

        /// <summary>
        /// The option is never empty here because empty parts were removed. Example: BaseId
        /// "Q12345B", option "1V", and ModelUsesPrefix accepts "Q". Tier becomes "1" and the option
        /// is cleared. Prefix becomes "Q", generation "B", and BaseId "12345".
        /// </summary>
        private static void SetupAsApplicationLicense(PhysicalLicenseIdentifierBase.Data data)
        {
            // app license always uses tier and always goes in Tier1
            data.Tier = data.Option.Substring(0, 1);
            data.UsesTier = true;

            // the option is always VXT or 1V, etc.; and we have stripped that off
            data.UsesOption = false;
            data.Option = string.Empty;

            // app licenses always use a 5 digit number
            // and they can use a prefix and they can use a suffix
            // here let us look for a prefix if the base is longer than 5 chars.
            if (data.BaseId.Length > 5)
            {
                // Only base ids longer than five characters are checked for a leading prefix.
                var prefix = data.BaseId.Substring(0, 1);
                if (PhysLicNamingConventions.ModelUsesPrefix(prefix))
                {
                    data.Prefix = prefix;
                    data.UsesPrefix = true;
                    data.BaseId = data.BaseId.Substring(1);

                    // A trailing generation letter A through E is stripped only when a prefix was
                    // found; other endings stay in BaseId.
                    var possibleGeneration = data.BaseId.Substring(data.BaseId.Length - 1);
                    switch (possibleGeneration)
                    {
                        case "A":
                        case "B":
                        case "C":
                        case "D":
                        case "E":

                            data.Generation = possibleGeneration;
                            data.UsesGeneration = true;
                            data.BaseId = data.BaseId.Substring(0, data.BaseId.Length - 1);
                            break;
                    }
                }
            }
        }



        #endregion // Protected and Private Methods
        #region private class Data
        /// <summary>
        /// Mutable scratch record used while classifying an unknown feature; its values are copied
        /// into the identifier that is returned.
        /// </summary>
        private class Data
        {
            public bool UsesGeneration { get; set; }
            public bool UsesHwAccessType { get; set; }
            public bool UsesPrefix { get; set; }
            public bool UsesTier { get; set; }
            public bool UsesOption { get; set; }


            public string ID { get; set; }

            public string BaseId { get; set; }

            public string Generation { get; set; }

            public string HwAccessType { get; set; }

            public string Prefix { get; set; }

            public string Option { get; set; }

            public string Tier { get; set; }

            public Data(string id)
            {
                HwAccessType = string.Empty;
                ID = id;
                Reset();

            }

            /// <summary>
            /// BaseId is re-derived from the current ID; HwAccessType and UsesHwAccessType are left
            /// as they are.
            /// </summary>
            public void Reset()
            {
                BaseId = ReplaceModelWildards(ID);

                // realistically don't have a license that has generation and fixed start list at the same time
                Generation = string.Empty;
                Prefix = string.Empty;
                Option = string.Empty;
                Tier = string.Empty;
                UsesGeneration = false;
                UsesPrefix = false;
                UsesTier = false;
                UsesOption = false;
            }

            public bool PrefixIsDynamic
            {
                get
                {
                    // Dynamic only when a prefix is used and equals "*".
                    return (UsesPrefix && Prefix == PrefixWildcard);
                }
            }

            public bool HwAccessTypeIsDynamic
            {
                get
                {
                    return (UsesHwAccessType && HwAccessType == HwAccessTypeWildcard);
                }
            }
        }
        #endregion
    }
}
