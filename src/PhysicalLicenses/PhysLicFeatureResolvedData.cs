/*
 * Immutable record of the fields resolved from one concrete license feature string.
 * PhysicalLicenseIdentifierBase.ResolveFields builds it from a template identifier. The
 * constructor copies every value and derives HwAccessAllowed once. After that, nothing is
 * recomputed. Summary renders only the parts whose Uses flag is set, and ToString returns that
 * text. CompareTo orders records by the feature string alone.
 */
using Agilent.SA.PhysicalLicenseInterfaces;
using System;
using System.Linq;
using System.Text;

namespace Agilent.SA.PhysicalLicenses
{
	//===============================================================================
	//  Description:
	//  A class for this license system which parses one License Feature to obtain all the fields about that license
	//  It is by design immutable - no setters for the properties
	//
	//  History:
	//===============================================================================
	public class PhysLicFeatureResolvedData : IPhysLicFeatureResolvedData
	{
		#region Constructor
		public PhysLicFeatureResolvedData(string feature, string prefix, string baseId,
			string hwAccess, string generation, string tier, string option,
			bool usesPrefix, bool usesHwAccess, bool usesGeneration, bool usesTier, bool usesOption,
			string licenseGroupId, LicenseSpecialGroupEnum licenseSpecialGroup, bool isSwLicense, bool isSupportContractCapable)
		{
			Feature = feature;

			Prefix = prefix;
			BaseId = baseId;
			HwAccessType = hwAccess;
			Generation = generation;
			Tier = tier;
			Option = option;

			UsesPrefix = usesPrefix;
			UsesHwAccessType = usesHwAccess;
			UsesGeneration = usesGeneration;
			UsesTier = usesTier;
			UsesOption = usesOption;

			LicenseGroupId = licenseGroupId;
			LicenseSpecialGroup = licenseSpecialGroup;
			IsSoftwareLicense = isSwLicense;
			IsSupportContractCapable = isSupportContractCapable;
            // HwAccessAllowed is fixed here: it is looked up from HwAccessType only when the hw
            // access part is in use, and otherwise it stays Unknown whatever HwAccessType holds.
            HwAccessAllowed = (UsesHwAccessType)
            ? PhysLicNamingConventions.GetHwAccessAllowed(HwAccessType)
            : HwAccessAllowedType.Unknown;
		}
		#endregion // Constructor


		#region Public Methods

		public string BaseId { get; private set; }

        public string Feature { get; private set; }
        
        public string Generation { get; private set; }

		public string LicenseGroupId { get; private set; }

		public LicenseSpecialGroupEnum LicenseSpecialGroup { get; private set; }

		public string Option { get; private set; }

		public string Prefix { get; private set; }

		public string Tier { get; private set; }

		public bool UsesGeneration { get; private set; }

		public bool UsesHwAccessType { get; private set; }

		public bool UsesOption { get; private set; }

		public bool UsesPrefix { get; private set; }

		public bool UsesTier { get; private set; }

		/// <summary>
		/// Starts with the raw feature and always adds BaseId; the other parts appear only when
		/// their flag is set. Example: Feature "Q123", UsesPrefix with Prefix "Q", BaseId "123",
		/// all other flags off and not software gives "Q123, Prefix=Q, BaseId=123".
		/// </summary>
		public string Summary
		{
			get
			{
				var sb = new StringBuilder();
				sb.Append(Feature);
				if (UsesPrefix)
				{
					sb.AppendFormat(", Prefix={0}", Prefix);
				}
				sb.AppendFormat(", BaseId={0}", BaseId);
				if (UsesHwAccessType)
				{
					// An empty or null hw access string prints as "<blank>", followed by the
					// allowed type as text from EnumToOrString.
					sb.AppendFormat(", HwAccess={0}={1}", string.IsNullOrEmpty(HwAccessType) ? "<blank>" : HwAccessType, PhysicalLicenseEnumUtil.EnumToOrString(HwAccessAllowed));
				}
				if (UsesGeneration)
				{
					sb.AppendFormat(", Gen={0}", Generation);
				}
				if (UsesOption)
				{
					sb.AppendFormat(", Opt={0}", Option);
				}
				if (UsesTier)
				{
					sb.AppendFormat(", Tier={0}", Tier);
				}
				if (IsSoftwareLicense)
				{
					// Software licenses end with ", SW:Support" when support-contract capable and
					// ", SW:NoSupport" otherwise.
					sb.AppendFormat(", SW:{0}Support", (IsSupportContractCapable) ? "" : "No");
				}
				return sb.ToString();
			}
		}

		public bool IsSoftwareLicense { get; private set; }

		public bool IsSupportContractCapable { get; private set; }

		public HwAccessAllowedType HwAccessAllowed { get; private set; }

		public string HwAccessType { get; private set; }

		public bool HwAccessTypeIsDynamic { get; private set; }

		/// <summary>
		/// Ordering uses string.CompareTo on Feature, which is culture-sensitive; calling it on a
		/// record whose Feature is null throws.
		/// </summary>
		public int CompareTo(IPhysLicFeatureResolvedData other)
		{
			return Feature.CompareTo(other.Feature);
		}

		public override string ToString()
		{
			return Summary;
		}

		#endregion // Public Methods

	}
}
