/*
 * Fallback identifier that keeps the ID unparsed. BaseId returns the normalized ID, every other
 * string is empty and every flag is false. Its group id therefore falls back to the ID, and
 * Summary shows only ID, group id, BaseId, StdOps and PreDef.
 * CreateUnknownPhysicalLicenseIdentifier returns it for feature strings it cannot classify.
 */
using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.PhysicalLicenses
{
	//===============================================================================
	//  Description:
	//  A physical license identifier tha kept the data AS IS - no parsing at all
	//  you cannot get anything out of this one -- just the ID back
	//  History:
	//===============================================================================
	public class PhysicalLicenseAsIsIdentifier : PhysicalLicenseIdentifierBase
	{
		#region Constructor
		/// <summary>
		/// A null or whitespace id becomes empty in the base constructor, so ID and BaseId are
		/// never null; the special group is always None.
		/// </summary>
		public PhysicalLicenseAsIsIdentifier(string id) : base(id, LicenseSpecialGroupEnum.None)
		{
		}
		#endregion // Constructor

		#region Public Methods

		public override string BaseId
		{
			get
			{
				// The whole ID, already wildcard-replaced by the base constructor, serves as the
				// base id, so a resolved record carries the ID there.
				return ID;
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
				return string.Empty;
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
				return false;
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

		/// <summary>
		/// Not software, so Summary omits the SW support part and support-contract capability is
		/// reported false.
		/// </summary>
		public override bool IsSoftwareLicense
		{
			get
			{
				return false;
			}
		}

		public override bool IsSupportContractCapable
		{
			get
			{
				return false;
			}
		}
		#endregion // Public Methods
	}
}
