/*
 * Hardware option identifier in the ModuleUpgrade special group, so its group id is that enum
 * name; it is not software, so it is never support-contract capable and Summary omits the SW part.
 */
using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.PhysicalLicenses
{
	//===============================================================================
	//  Description:
	//  An Physical License version of a third party Module upgrade license identifier
	//
	//  History:
	//===============================================================================
	public class PhysicalLicenseModuleUpgradeIdentifier : PhysicalLicenseHwOptIdentifier
	{
		#region Constructor
		public PhysicalLicenseModuleUpgradeIdentifier(string id, string baseId, string option) :
			base(id, baseId, option, LicenseSpecialGroupEnum.ModuleUpgrade)
		{
		}
		#endregion // Constructor

		#region Public Methods
		public override bool IsSoftwareLicense
		{
			get
			{
				return false;
			}
		}
		#endregion // Public Methods
	}
}
