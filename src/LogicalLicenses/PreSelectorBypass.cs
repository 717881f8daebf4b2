/*
 * Builds preselector bypass band limits from the instrument model. PreSelectorBypass creates a
 * PreselectorBypassProperty holding m_modelNumber. The property's DetermineLicenseKeyValue never
 * reads the key, so every key gives the same helper for a given model. The property replaces Value
 * on reset, merges another helper into it through UpdateBandInfo, and builds copies through the
 * helper's one-argument constructor.
 */
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenses;
using Agilent.SA.Util;

namespace Agilent.SA.LogicalLicenses
{
	public class PreselectorBypassProperty : LogicalLicensePropertyBase<PreselectorBypassHelper>
	{
	    /// <summary>
	    /// Set once in the constructor and used only to choose the band limits.
	    /// </summary>
	    private string _modelNumber;

		public override PreselectorBypassHelper Value { get; protected set; }

		public PreselectorBypassProperty(string logLicName, string model)
			: base(logLicName, new PreselectorBypassHelper())
		{
            _modelNumber = model;
		}

		#region Method Overrides

		/// <summary>
		/// Returns a new helper built from value rather than value itself.
		/// </summary>
		public override PreselectorBypassHelper CopyValue(PreselectorBypassHelper value)
		{
			return new PreselectorBypassHelper(value);
		}

		protected override void ResetValue()
		{
			Value = new PreselectorBypassHelper();
		}

		/// <summary>
		/// Delegates the merge to the stored helper and passes its bool result through unchanged.
		/// </summary>
		protected override bool UpdateValue(PreselectorBypassHelper other)
		{
			return Value.UpdateBandInfo(other);
		}

		/// <summary>
		/// N9000A, N9000B and any model not listed keep the Default frequency limits and
		/// NoBypassBand for both band limits.
		/// </summary>
		protected override PreselectorBypassHelper DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
		{
			double lowestBypassFreq = PreselectorBypassHelper.DefaultLowestBypassFreq;
			double highestBypassFreq = PreselectorBypassHelper.DefaultHighestBypassFreq;
			int lowestBypassBand = PreselectorBypassHelper.NoBypassBand;
			int highestBypassBand = PreselectorBypassHelper.NoBypassBand;

			double lowestBypassFreqBand2 = PreselectorBypassHelper.DefaultLowestBypassFreq;
			double highestBypassFreqBand2 = PreselectorBypassHelper.DefaultHighestBypassFreq;

            // N9000A and N9000B keep the default band info
            if ("N9000A" != _modelNumber && "N9000B" != _modelNumber)
            {
                // Listed models, and PCSERNO below, bypass bands 1 to 4 from 3.6e9 to 27e9, with
                // band 2 starting at 3.5e9 and sharing the 27e9 top. For example, N9030B gives
                // helper(1, 4, 3.6e9, 27e9, 3.5e9, 27e9).
                if (_modelNumber == "N9010A" || _modelNumber == "N9010B" || _modelNumber == "N9010N" || 
                    _modelNumber == "N9020A" || _modelNumber == "N9020B" || _modelNumber == "N9030A" || 
                    _modelNumber == "N9030B" || _modelNumber == "N9040B" || _modelNumber == "N9041B" || 
                    _modelNumber == "N90X0A" || _modelNumber == "N90XXB" || _modelNumber == "N9038A" || 
                    _modelNumber == "N9038B" || _modelNumber == "N9048B" || _modelNumber == "N8973B" || 
                    _modelNumber == "N8974B" || _modelNumber == "N8975B" || _modelNumber == "N8976B" || 
                    _modelNumber == "SPN9003A" || _modelNumber == "SPN9026A")
                {
                    lowestBypassFreq = 3.6e9;
                    highestBypassFreq = 27e9;
                    lowestBypassBand = 1;
                    highestBypassBand = 4;
                    lowestBypassFreqBand2 = 3.5e9;
                    highestBypassFreqBand2 = highestBypassFreq;
                }
                else if ("PCSERNO" == _modelNumber)
                {
                    lowestBypassFreq = 3.6e9;
                    highestBypassFreq = 27e9;
                    lowestBypassBand = 1;
                    highestBypassBand = 4;
                    lowestBypassFreqBand2 = 3.5e9;
                    highestBypassFreqBand2 = highestBypassFreq;
                }
            }

			// Argument order is lowest band, highest band, lowest frequency, highest frequency,
			// then band 2's lowest and highest frequencies.
			return new PreselectorBypassHelper(lowestBypassBand, highestBypassBand,
				lowestBypassFreq, highestBypassFreq, lowestBypassFreqBand2, highestBypassFreqBand2);
		}
		#endregion
	}

	public class PreSelectorBypass : SimpleHwLogicalLicense
	{
		private const string PRESELECTOR_BYPASS_OPTION_CODE = "MPB";

		public PreSelectorBypass()
			: base(PRESELECTOR_BYPASS_OPTION_CODE, "PreSelectorBypass")
		{
		}

		/// <summary>
		/// Creates property and evaluator for the preselector bypass
		/// </summary>
		protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
		{
			// The model is captured when the property is created, so that value of m_modelNumber
			// is the one used for every key.
			PreselectorBypassProperty preselProperty = new PreselectorBypassProperty(GetType().Name, m_modelNumber);
			property = preselProperty;
			evaluator = new LogicalLicenseEvaluator<PreselectorBypassHelper, PreselectorBypassProperty>(preselProperty);
		}
	}
}
