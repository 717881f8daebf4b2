/*
 * Turns a noise floor extension option code into flag values. NoiseFloorExtension registers both
 * codes with slot grouping and creates the property. The property maps NF2 to PREAMP_BYPASSED,
 * maps NFE to PREAMP_NOT_BYPASSED, and maps any other or missing option to
 * NO_NOISE_FLOOR_EXTENSIONS. It overrides the flag helpers with plain bitwise operations on the
 * enum.
 */
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.Util;

namespace Agilent.SA.LogicalLicenses
{
	public class NoiseFloorExtensionProperty : LogicalLicenseFlagsProperty<NoiseFloorExtensionType>
	{
		public NoiseFloorExtensionProperty(string logLicName)
			: base(logLicName, NoiseFloorExtensionType.NO_NOISE_FLOOR_EXTENSIONS)
		{
		}

		/// <summary>
		/// Starts from the no-extension value and ORs in at most one flag. For example, "NF2" gives
		/// NO_NOISE_FLOOR_EXTENSIONS | PREAMP_BYPASSED.
		/// </summary>
		protected override NoiseFloorExtensionType DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
		{
			NoiseFloorExtensionType extensionFlags = NoiseFloorExtensionType.NO_NOISE_FLOOR_EXTENSIONS;

			IPhysicalLicenseInfo licenseInfo = LicenseHandler.GetPhysicalLicenseInfo(licenseKey);
			// A key without an option becomes an empty string, which matches neither code.
			string option = (licenseInfo.FeatureData.UsesOption) ? licenseInfo.FeatureData.Option : string.Empty;

			if (option == NoiseFloorExtension.Nf2_OPTION_CODE)
			{
				extensionFlags = CombineValues(extensionFlags, NoiseFloorExtensionType.PREAMP_BYPASSED);
			}
			else if (option == NoiseFloorExtension.Nfe_OPTION_CODE)
			{
				extensionFlags = CombineValues(extensionFlags, NoiseFloorExtensionType.PREAMP_NOT_BYPASSED);
			}
			return extensionFlags;
		}

		#region Method overrides

		/// <summary>
		/// True only when every bit of mask is present in value; a mask with no bits is always
		/// reported as set.
		/// </summary>
		public override bool IsSet(NoiseFloorExtensionType value, NoiseFloorExtensionType mask)
		{
			return ((value & mask) == mask);
		}

		/// <summary>
		/// Clears exactly the bits in mask and leaves every other bit of value unchanged.
		/// </summary>
		public override NoiseFloorExtensionType ClearFlag(NoiseFloorExtensionType value, NoiseFloorExtensionType mask)
		{
			return value & ~mask;
		}

		public override NoiseFloorExtensionType CombineValues(NoiseFloorExtensionType value1, NoiseFloorExtensionType value2)
		{
			return value1 | value2;
		}
		#endregion
	}

	public class NoiseFloorExtension : LogicalLicenseBase
	{
		internal const string Nfe_OPTION_CODE = "NFE";				// Noise Floor Extension
		internal const string Nf2_OPTION_CODE = "NF2";				// Noise Floor Extension with Preamp O/P Extension

		public NoiseFloorExtension()
		{
			Feature = "NoiseFloorExtension";
			DisplayFeature = Feature;
			AddId(Nfe_OPTION_CODE, GroupByEnum.Slot);
			AddId(Nf2_OPTION_CODE, GroupByEnum.Slot);
		}

		protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
		{
			NoiseFloorExtensionProperty noiseFloorExtProperty = new NoiseFloorExtensionProperty(GetType().Name);
			property = noiseFloorExtProperty;
			evaluator = new LogicalLicenseEvaluator<NoiseFloorExtensionType, NoiseFloorExtensionProperty>(noiseFloorExtProperty);
		}
	}
}
