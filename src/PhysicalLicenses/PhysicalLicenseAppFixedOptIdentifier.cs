/*
 * Template for software application licenses whose option is a fixed value given at construction,
 * not a standard suffix. UsesOption is always true, UsesStandardOptions always false and
 * IsSoftwareLicense always true. The full constructor stores every part and replaces model
 * wildcards in the base id. The shorter constructor leaves hw access type and tier empty and
 * decides hw access use from a "+" in the id. GetLicenseGroupId joins prefix, base id and
 * generation so that identifiers that do not parse those parts still group together.
 */
using Agilent.SA.PhysicalLicenseInterfaces;
using System;
using System.Linq;
using System.Text;

namespace Agilent.SA.PhysicalLicenses
{
	//===============================================================================
	//  Description:
	//  An Application Physical License Identifier; -provides access to the
	//  elements resolved from it.  This one is for any ID where the option is a standard # set, not the V, A, etc. one
	//
	//  History:
	//===============================================================================
	public class PhysicalLicenseAppFixedOptIdentifier : PhysicalLicenseIdentifierBase
    {
        #region Private Members
        /// <summary>
        /// Holds the base id after model wildcard replacement, so "#", "$" and "@" no longer appear
        /// in it.
        /// </summary>
        private string _baseId;

        private string _generation;

        private string _hwAccessType;

        /// <summary>
        /// When true, ResolveFields reads the hw access part from the feature string instead of
        /// using _hwAccessType.
        /// </summary>
        private bool _hwAccessTypeIsDynamic;

        private string _prefix;

        /// <summary>
        /// When true, ResolveFields takes the first character of the feature as the prefix instead
        /// of _prefix.
        /// </summary>
        private bool _prefixIsDynamic;

        private string _option;

        private string _tier;

        private bool _usesGeneration;

        private bool _usesHwAccessType;

        private bool _usesPrefix;

        private bool _usesTier;
        #endregion// Private Members
        #region Constructor
        public PhysicalLicenseAppFixedOptIdentifier(string id, string baseId,
            string prefix, string hwAccessType, string tier, string generation, string option,
            bool usesPrefix, bool prefixIsDynamic,
            bool usesHwAccessType, bool hwAccessIsDynamic,
            bool usesTier, bool usesGeneration, LicenseSpecialGroupEnum licenseGroupId = LicenseSpecialGroupEnum.None) : base(id, licenseGroupId)
        {
            // baseId must not be null, because ReplaceModelWildards calls Replace on it; all other
            // strings are stored exactly as given.
            this._baseId = ReplaceModelWildards(baseId);
            this._generation = generation;
            this._hwAccessType = hwAccessType;
            this._hwAccessTypeIsDynamic = hwAccessIsDynamic;
            this._prefix = prefix;
            this._prefixIsDynamic = prefixIsDynamic;
            this._option = option;
            this._tier = tier;
            this._usesGeneration = usesGeneration;
            this._usesHwAccessType = usesHwAccessType;
            this._usesPrefix = usesPrefix;
            this._usesTier = usesTier;
        }
        /// <summary>
        /// Chains with empty hwAccessType and tier and with usesTier false. It sets
        /// usesHwAccessType and hwAccessIsDynamic both true exactly when id contains "+" (the hw
        /// access wildcard), so the hw access part is then taken from the feature at resolve time.
        /// id is read before the base constructor runs, so a null id throws here.
        /// </summary>
        public PhysicalLicenseAppFixedOptIdentifier(string id, string baseId,
            string prefix, string generation, string option,
            bool usesPrefix, bool prefixIsDynamic,
            bool usesGeneration,
                LicenseSpecialGroupEnum licenseGroupId = LicenseSpecialGroupEnum.None) :
            this(id, baseId, prefix, string.Empty, string.Empty, generation, option, usesPrefix, prefixIsDynamic,
                        (id.Contains("+")), (id.Contains("+")), false, usesGeneration, licenseGroupId)
        {
        }
        #endregion // Constructor

        #region Public Methods
        public override string BaseId
        {
            get
            {
                return this._baseId;
            }
        }

        public override string Generation
        {
            get
            {
                return this._generation;
            }
        }

        public override string HwAccessType
        {
            get
            {
                return this._hwAccessType;
            }
        }

        public override bool HwAccessTypeIsDynamic
        {
            get
            {
                return this._hwAccessTypeIsDynamic;
            }
        }

        public override string Option
        {
            get
            {
                return _option;
            }
        }

        public override string Prefix
        {
            get
            {
                return this._prefix;
            }
        }

        public override bool PrefixIsDynamic
        {
            get
            {
                return this._prefixIsDynamic;
            }
        }

        public override string Tier
        {
            get
            {
                return this._tier;
            }
        }

        public override bool UsesGeneration
        {
            get
            {
                return this._usesGeneration;
            }
        }

        public override bool UsesHwAccessType
        {
            get
            {
                return this._usesHwAccessType;
            }
        }

        public override bool UsesOption
        {
            get
            {
                // Always true, so Summary prints the fixed option and ResolveFields marks it as
                // used.
                return true;
            }
        }

        public override bool UsesPrefix
        {
            get
            {
                return this._usesPrefix;
            }
        }

        public override bool UsesStandardOptions
        {
            get
            {
                // False because the option is a fixed value, not one taken from the standard
                // option set.
                return false;
            }
        }

        public override bool UsesTier
        {
            get
            {
                return this._usesTier;
            }
        }

        public override bool IsSoftwareLicense
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Used only when LicenseSpecialGroup is None. The prefix is put in front only when it is
        /// not parsed from the feature, is non-empty, and is not already at the start of BaseId.
        /// The generation is appended under the same conditions. Example: UsesPrefix false, Prefix
        /// "Q", BaseId "123", UsesGeneration false, Generation "B" gives "Q123B". With BaseId
        /// "Q123B", both checks fail and the result stays "Q123B".
        /// </summary>
        protected override string GetLicenseGroupId()
        {
            var sb = new StringBuilder();
            // if we are not using/parsing out the prefix from the license string, then we need to add the prefix when constructing the license group id
            if (!this.UsesPrefix && !string.IsNullOrEmpty(this.Prefix) && !this.BaseId.StartsWith(this.Prefix))
            {
                sb.Append(this.Prefix);
            }

            sb.Append(this.BaseId);
            // if a license does not use generation, then you still want to include it that way

            if (!this.UsesGeneration && !string.IsNullOrEmpty(this.Generation) && !this.BaseId.EndsWith(this.Generation))
            {
                sb.Append(this.Generation);
            }


            return sb.ToString();

        }
        #endregion // Public Methods
    }
}
