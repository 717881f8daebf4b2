/*
 * Template for hardware option licenses made of a base id plus a fixed option. Model wildcards are
 * replaced in the base id. Only UsesOption is true; it is not a software license, and its group id
 * is the option rather than the ID. Trial, module upgrade and soft hardware option identifiers
 * derive from it and override some flags. CreateUnknownPhysicalLicenseIdentifier builds one when
 * the base id starts with the model number.
 */
using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.PhysicalLicenses
{
	//===============================================================================
	//  Description:
	//  An Physical License version of a Hardware Option license identifier
	//
	//  History:
	//===============================================================================
	public class PhysicalLicenseHwOptIdentifier : PhysicalLicenseIdentifierBase
	{
		#region Private Members
		private string _baseId;

		private string _option;
		#endregion// Private Members
		#region Constructor
		/// <summary>
		/// optionGroup defaults to None; any other value makes LicenseGroupId return that group's
		/// enum name, and GetLicenseGroupId is then never called.
		/// </summary>
		public PhysicalLicenseHwOptIdentifier(string id, string baseId, string option, LicenseSpecialGroupEnum optionGroup = LicenseSpecialGroupEnum.None) :
			base(id, optionGroup)
		{
			// baseId must not be null, since wildcard replacement calls Replace on it.
			this._baseId = ReplaceModelWildards(baseId);
			this._option = option;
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
				return string.Empty;
			}
		}

		public override string HwAccessType
		{
			get
			{
				return string.Empty;
			}
		}

		public override bool HwAccessTypeIsDynamic
		{
			get
			{
				return false;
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
				return string.Empty;
			}
		}

		public override bool PrefixIsDynamic
		{
			get
			{
				return false;
			}
		}

		public override string Tier
		{
			get
			{
				return string.Empty;
			}
		}

		public override bool UsesGeneration
		{
			get
			{
				return false;
			}
		}

		public override bool UsesHwAccessType
		{
			get
			{
				return false;
			}
		}

		public override bool UsesOption
		{
			get
			{
				return true;
			}
		}

		public override bool UsesPrefix
		{
			get
			{
				return false;
			}
		}

		public override bool UsesStandardOptions
		{
			get
			{
				return false;
			}
		}

		public override bool UsesTier
		{
			get
			{
				return false;
			}
		}

		public override bool IsSoftwareLicense
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The option alone is the group id, so options with the same text on different base ids
		/// share a group. Example: option "B2" with ID "Q1-B2" gives group id "B2".
		/// </summary>
		protected override string GetLicenseGroupId()
		{
			return Option;
		}

        #endregion // Public Methods
    }
}
