/*
 * Maps a tracking generator option code to a frequency value, with two codes adjusted by model.
 * TrackingGenerator registers under INT_TRACK_GEN and creates a TrackingGeneratorProperty that
 * carries m_modelNumber. The property returns 0.0 for a key without an option or with an unmatched
 * code.
 */
using System;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
	public class TrackingGeneratorProperty : LogicalLicenseDoubleProperty
	{
		private string _model;

		public TrackingGeneratorProperty(string logLicName, string model)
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
			double freq = 0.0;

		    if (!licenseInfo.FeatureData.UsesOption)
		    {
		        // Returning early keeps 0.0 for keys that carry no option.
		        return freq;
		    }

		    string option = licenseInfo.FeatureData.Option;

		    if (option.Equals(TrackingGenerator.TG_3GHZ_OPTION_CODE))
		    {
		        // For T03, N9000A, N9000B and M9290A get 3.08e9; other models get 3.6e9.
		        if (_model == "N9000A" || _model == "N9000B" || _model == "M9290A")
		        {
		            freq = 3.0800e9;
		        }
		        else
		        {
		            freq = 3.6000e9;
		        }
		    }
		    else if (option.Equals(TrackingGenerator.TG_6GHZ_OPTION_CODE))
		    {
		        freq = 6.0500e9;
		    }
		    else if (option.Equals(TrackingGenerator.TG_7GHZ_OPTION_CODE))
		    {
		        // T07 has three cases: N9000A and N9000B give 7.5e9, M9290A gives 7.575e9, and
		        // other models give 7e9. For example, M9290A with T07 gives 7.575e9.
		        if (_model == "N9000A" || _model == "N9000B")
		        {
		            freq = 7.5e9;
		        }
		        else if (_model == "M9290A")
		        {
		            freq = 7.575e9;
		        }
		        else
		        {
		            freq = 7e9;
		        }
		    }
		    else if (option.Equals(TrackingGenerator.TG_13GHZ_OPTION_CODE))
		    {
		        freq = 13.8000e9;
		    }
		    else if (option.Equals(TrackingGenerator.TG_26GHZ_OPTION_CODE))
		    {
		        freq = 26.55e9;
		    }


			// An option that matches none of the five codes falls through with 0.0.
			return freq;
		}
	}

	public class TrackingGenerator : LogicalLicenseBase
	{
		internal const string TG_3GHZ_OPTION_CODE = "T03";
		internal const string TG_6GHZ_OPTION_CODE = "T06";
		internal const string TG_7GHZ_OPTION_CODE = "T07";
		internal const string TG_13GHZ_OPTION_CODE = "T13";
		internal const string TG_26GHZ_OPTION_CODE = "T26";

		public TrackingGenerator()
		{
			Feature = "TrackingGenerator";
			DisplayFeature = Feature;
			AddId(LicenseSpecialGroupEnum.INT_TRACK_GEN);
		}

		/// <summary>
		/// Creates property and evaluator for the tracking generator
		/// </summary>
		protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
		{
			// The model is captured when the property is created and applies to every key it
			// evaluates.
			TrackingGeneratorProperty trackingGenProperty = new TrackingGeneratorProperty(GetType().Name, m_modelNumber);
			property = trackingGenProperty;
			evaluator = new LogicalLicenseEvaluator<double, TrackingGeneratorProperty>(trackingGenProperty);
		}
	}
}
