/*
 * Maps a preamplifier option code to a frequency value such as 3.6e9, with two codes adjusted by
 * model. Preamplifier registers under INTERNAL_PREAMP and creates a PreamplifierProperty that
 * carries m_modelNumber. DetermineLicenseKeyValue checks the key's option against the OPTION_CODE
 * constants in order and returns the first match, or 0.0 when there is no option or the code is
 * unknown.
 */
using System;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
	public class PreamplifierProperty : LogicalLicenseDoubleProperty
	{
		private string _model;

		public PreamplifierProperty(string logLicName, string model)
			: base(logLicName, 0.0)
		{
		    _model = model;
		}
		/// <summary>
		/// Used to determine a single license key value
		/// </summary>
		/// <param name="licenseKey">a physicalLicense key</param>
		protected override double DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
		{
			IPhysicalLicenseInfo licenseInfo = LicenseHandler.GetPhysicalLicenseInfo(licenseKey);
			double freq;

			// A key without an option becomes an empty string, matches no code and ends with 0.0.
			string option = (licenseInfo.FeatureData.UsesOption) ? licenseInfo.FeatureData.Option : string.Empty;

			if (option.Equals(Preamplifier.OPTION_CODE_3GHZ))
			{
				// N9000A, N9000B and M9290A get 3e9 for P03; every other model gets 3.6e9.
				if (_model == "N9000A" || _model == "N9000B" || _model == "M9290A")
				{
					freq = 3e9;
				}
				else
				{
					freq = 3.6e9;
				}
			}
			else if (option.Equals(Preamplifier.OPTION_CODE_4GHZ))
			{
				freq = 3.9e9;
			}
			else if (option.Equals(Preamplifier.OPTION_CODE_6GHZ))
			{
				freq = 6e9;
			}
			else if (option.Equals(Preamplifier.OPTION_CODE_7GHZ))
			{
				// The same three models get 7.5e9 for P07; others get 7e9. For example, N9020B
				// with P07 gives 7e9.
				if (_model == "N9000A" || _model == "N9000B" || _model == "M9290A")
				{
					freq = 7.5e9;
				}
				else
				{
					freq = 7e9;
				}
			}
			else if (option.Equals(Preamplifier.OPTION_CODE_8GHZ))
			{
				freq = 8.4e9;
			}
			else if (option.Equals(Preamplifier.OPTION_CODE_13GHZ))
			{
				freq = 1.36e10;
			}
			else if (option.Equals(Preamplifier.OPTION_CODE_26GHZ))
			{
				freq = 2.65e10;
			}
			else if (option.Equals(Preamplifier.OPTION_CODE_32GHZ))
			{
				freq = 3.2e10;
			}
			else if (option.Equals(Preamplifier.OPTION_CODE_40GHZ))
			{
				freq = 4.0e10;
			}
			else if (option.Equals(Preamplifier.OPTION_CODE_43GHZ))
			{
				freq = 4.3e10;
			}
			else if (option.Equals(Preamplifier.OPTION_CODE_44GHZ))
			{
				freq = 4.4e10;
			}
			else if (option.Equals(Preamplifier.OPTION_CODE_50GHZ))
			{
				freq = 5e10;
			}
			else if (option.Equals(Preamplifier.OPTION_CODE_110GHZ))
			{
				freq = 1.1e11;
			}
			else
			{
				// 0.0 is also the default value passed to the base constructor.
				freq = 0.0;
			}
			
			return freq;
		}
	}

	public class Preamplifier : LogicalLicenseBase
	{
		internal const string OPTION_CODE_3GHZ = "P03";
		internal const string OPTION_CODE_4GHZ = "P04";
	    internal const string OPTION_CODE_6GHZ = "P06";
		internal const string OPTION_CODE_7GHZ = "P07";
		internal const string OPTION_CODE_8GHZ = "P08";
		internal const string OPTION_CODE_13GHZ = "P13";
		internal const string OPTION_CODE_26GHZ = "P26";
		internal const string OPTION_CODE_32GHZ = "P32";
		internal const string OPTION_CODE_40GHZ = "P40";
		internal const string OPTION_CODE_43GHZ = "P43";
		internal const string OPTION_CODE_44GHZ = "P44";
		internal const string OPTION_CODE_50GHZ = "P50";
		/// <summary>
		/// The 110 GHz code is PCX, and DetermineLicenseKeyValue maps it to 1.1e11.
		/// </summary>
		internal const string OPTION_CODE_110GHZ = "PCX";

		public Preamplifier()
		{
			Feature = "Preamplifier";
			// Registered by special group rather than by adding each option code.
			AddId(LicenseSpecialGroupEnum.INTERNAL_PREAMP);
		}

		/// <summary>
		/// The empty override means no termination warning is shown.
		/// </summary>
		protected override void DisplayTerminationWarningMessage(int seconds)
		{			
			// Never displays message
		}
		/// <summary>
		/// Creates property and evaluator for the preamplifier
		/// </summary>
		protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
		{
			PreamplifierProperty preampProperty = new PreamplifierProperty(GetType().Name, m_modelNumber);
			property = preampProperty;
			evaluator = new LogicalLicenseEvaluator<double, PreamplifierProperty>(preampProperty);
		}
	}

}
