using Agilent.SA.PhysicalLicenseInterfaces;
using System;
using System.Linq;
using System.Text;

namespace Agilent.SA.PhysicalLicenses
{
    //===============================================================================
    //  Description:
    //  An Application Physical License Identifier; -provides access to the
    //  elements resolved from it.  This one is for 2/3-digit IDs that use a one NUMBER tier and can have
    //  prefixes and generation values, and some uses +, some don't; but there is not other instance (for X and Y SA)
    //  that has a matched set of the same fields (one V one A, etc.) so +, nonstandard ones and standard ones can be bundled in the same class
    //
    //  History:
    //===============================================================================
    public class PhysicalLicenseAppIdentifier : PhysicalLicenseIdentifierBase
    {
        #region Private Members

        private string _baseId;

        private string _generation;

        private string _hwAccessType;

        private bool _hwAccessTypeIsDynamic;

        private string _prefix;

        private bool _prefixIsDynamic;

        private string _tier;

        private bool _usesGeneration;

        private bool _usesHwAccessType;

        private bool _usesPrefix;

        private bool _usesStandardOptions;

        private bool _usesTier;
        #endregion// Private Members

        #region Constructor
        public PhysicalLicenseAppIdentifier(string id, string baseId,
            string prefix, string hwAccessType,
            string generation, string tier,
            bool usesPrefix, bool prefixIsDynamic,
            bool usesHwAccessType, bool hwAccessIsDynamic,
            bool usesGeneration, bool usesTier, bool usesStandardOptions,
            LicenseSpecialGroupEnum licenseGroupId = LicenseSpecialGroupEnum.None) : base(id, licenseGroupId)
        {
            this._baseId = ReplaceModelWildards(baseId);
            this._generation = generation;
            this._prefix = prefix;
            this._prefixIsDynamic = prefixIsDynamic;
            this._hwAccessType = hwAccessType;
            this._hwAccessTypeIsDynamic = hwAccessIsDynamic;
            this._tier = tier;
            this._usesGeneration = usesGeneration;
            this._usesHwAccessType = usesHwAccessType;
            this._usesPrefix = usesPrefix;
            this._usesStandardOptions = usesStandardOptions;
            this._usesTier = usesTier;
        }
        /// <summary>
        /// An id containing "+" turns on dynamic hardware access with the "+" wildcard. Otherwise
        /// hardware access is unused.
        /// </summary>
        public PhysicalLicenseAppIdentifier(string id, string baseId,
            string prefix, string generation, string tier,
            bool usesPrefix, bool prefixIsDynamic,
            bool usesGeneration, bool usesTier, bool usesStandardOptions,
             LicenseSpecialGroupEnum licenseGroupId = LicenseSpecialGroupEnum.None) :
            this(id, baseId, prefix, (id.Contains("+")) ? "+" : string.Empty, generation, tier, usesPrefix, prefixIsDynamic, (id.Contains("+")), (id.Contains("+")),
                    usesGeneration, usesTier, usesStandardOptions, licenseGroupId)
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
                return string.Empty;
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
                return false;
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
                return this._usesStandardOptions;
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
        /// The group id is built from prefix, base and generation. A prefix or generation that is
        /// not parsed out of the feature is still included, unless the base already contains it at
        /// that end.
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
