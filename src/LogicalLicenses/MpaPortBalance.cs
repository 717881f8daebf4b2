using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
	/// <summary>
	/// Logical license for port balance, unlocked by either port balance option in a slot, plus the
	/// RF output option on the two RFOUT capable models only.
	/// </summary>
	public class MpaPortBalance : LogicalLicenseBase
	{
		internal const string PortBalance1_OPTION_CODE = "PB1";
		internal const string PortBalance2_OPTION_CODE = "PB2";
        internal const string RFO_OPTION_CODE = "RFO";
		private MpaPortBalanceProperty _mpaPortBalanceProperty;

		public MpaPortBalance()
		{
			Feature = "MpaPortBalance";
			DisplayFeature = Feature;
			AddId(PortBalance1_OPTION_CODE, GroupByEnum.Slot);
			AddId(PortBalance2_OPTION_CODE, GroupByEnum.Slot);
		    // The model check runs in the constructor, so it sees whatever m_modelNumber holds at
		    // construction time.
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

		public MpaPortBalanceInfo PortBalanceInfo
		{
			// Valid only after CreatePropertyAndEvaluator has run, since that is where the backing
			// property is assigned.
			get { return _mpaPortBalanceProperty.Value; }
		}

		protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
		{
			_mpaPortBalanceProperty = new MpaPortBalanceProperty(GetType().Name);
			property = _mpaPortBalanceProperty;
			evaluator = new LogicalLicenseEvaluator<MpaPortBalanceInfo, MpaPortBalanceProperty>(_mpaPortBalanceProperty);
		}
	}
}
