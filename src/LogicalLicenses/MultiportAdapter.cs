using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
	/// <summary>
	/// Logical license unlocked by the permanent or temporary adapter option, plus the RF output
	/// option on the two RFOUT capable models.
	/// </summary>
	public class MultiportAdapter : LogicalLicenseBase
	{
		private const string MultiportAdapter_OPTION_CODE = "MPA";
		private const string MultiportAdapter_TEMP_OPTION_CODE = "MPT";
        private const string RFO_OPTION_CODE = "RFO";

		public MultiportAdapter()
		{
			Feature = "MultiportAdapter";
			DisplayFeature = Feature;
			AddId(MultiportAdapter_OPTION_CODE, GroupByEnum.Slot);
			AddId(MultiportAdapter_TEMP_OPTION_CODE, GroupByEnum.Slot);
		    if ((m_modelNumber == "E6607A") || (m_modelNumber == "E6607B"))
		    {
		        // RFOUT capable models. Since we are no longer securing RFIO, we do not have pairing keys
		        // and need to have RFIO in its own group.
		        AddId(RFO_OPTION_CODE, GroupByEnum.Slot);
		    }
		}

		protected override void DisplayTerminationWarningMessage(int seconds)
		{
			// Never displays message
		}

	}
}
