using System;
using System.Text;

using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.Utils;

namespace Agilent.SA.LogicalLicenses
{
	/// <summary>
	/// A logical license property whose value is a set of flags of the TEnum type.
	/// </summary>
	/// <typeparam name="TEnum">Type of the flags value.</typeparam>
	public abstract class LogicalLicenseFlagsProperty<TEnum> : LogicalLicenseEnumProperty<TEnum>, ILicenseState<TEnum>, IBaseLicenseState
		where TEnum : struct, IComparable, IFormattable, IConvertible
	{
		#region Construction
		/// <summary>
		/// Constructor
		/// </summary>
		public LogicalLicenseFlagsProperty(string logLicName, TEnum noneValue)
			: base(logLicName, noneValue)
		{
		}
		#endregion Construction

		#region Flag operations
		/// <summary>
		/// Combine two flag values into one.
		/// </summary>
		public abstract TEnum CombineValues(TEnum value1, TEnum value2);

		/// <summary>
		/// Clear the flags in the mask from the value.
		/// </summary>
		public abstract TEnum ClearFlag(TEnum value, TEnum mask);

		/// <summary>
		/// Check if the flags in the mask are set in the value.
		/// </summary>
		public abstract bool IsSet(TEnum value, TEnum mask);
		#endregion Flag operations

		#region License state
		/// <summary>
		/// The value that means no flags are licensed.
		/// </summary>
		public TEnum NoneValue
		{
			// The none value is the property's default, so a property that was never set reports
			// itself as having no flags licensed.
			get { return DefaultValue; }
		}

		/// <summary>
		/// Reset the property to its default value.
		/// </summary>
		public void Initialize()
		{
			// Reset returns the value to NoneValue, which clears every flag that earlier
			// evaluations combined in.
			Reset();
		}

		/// <summary>
		/// True if no flags are licensed.
		/// </summary>
		public bool IsNoneType()
		{
			// This compares the whole value, so it is true only when no flag at all is set.
			// Clearing some flags is not enough.
			return Value.CompareTo(NoneValue) == 0;
		}

		/// <summary>
		/// Clear the given license flag.
		/// </summary>
		public void ClearLicense(TEnum licenseFlag)
		{
			// Only the bits in the mask are removed. Flags outside the mask keep their current
			// state.
			Value = ClearFlag(Value, licenseFlag);
		}

		/// <summary>
		/// Check if the given license flag is set.
		/// </summary>
		public bool IsLicensed(TEnum licenseFlag)
		{
			return IsSet(Value, licenseFlag);
		}

		/// <summary>
		/// Set the given license flag.
		/// </summary>
		public void SetLicense(TEnum licenseFlag)
		{
			// Flags are only ever added here, so setting the same flag twice leaves the value
			// unchanged.
			Value = CombineValues(Value, licenseFlag);
		}
		#endregion License state

		#region Implementation
		/// <summary>
		/// Output the flags separated by '|'.
		/// </summary>
		public override string ToString()
		{
			// Enum.ToString joins the names of a flags enum with ", ". For example, "A, C" becomes
			// "A|C". A value with no named combination prints as a number and is left as it is.
			return Value.ToString().Replace(", ", "|");
		}

		/// <summary>
		/// Add the given flags to the current value.
		/// </summary>
		protected override bool UpdateValue(TEnum other)
		{
			// The old value is captured before the merge so the caller can compare it with the new
			// value.
			TEnum oldValue = Value;
			// The incoming flags are OR-combined into the current value and never replace it. A
			// key can therefore add features but never remove them.
			SetLicense(other);
			return Value.CompareTo(oldValue) != 0;
		}
		#endregion Implementation
	}	// LogicalLicenseFlagsProperty<TEnum>

	/// <summary>
	/// A logicial license property with the flags held as the TEnum type.
	/// </summary>
	/// <typeparam name="TEnum"></typeparam>
	public abstract class LogicalLicenseFlagsMapProperty<TEnum> : LogicalLicenseFlagsProperty<TEnum>
		where TEnum : struct, IComparable, IFormattable, IConvertible
	{
		#region Construction
		/// <summary>
		/// Constructor
		/// </summary>
		public LogicalLicenseFlagsMapProperty(string logLicName, TEnum noneValue)
			: base (logLicName, noneValue)
		{
			// The table is built once, from the constructor, through a virtual call. The derived
			// override therefore runs before the derived constructor body, and it must not depend
			// on derived fields set there.
			_physToLogLicenseMapInfos = CreatePhysToLogicalLicenseMapInfos();
			if (LogicalLicenseBase.DebugSwitch.TraceInfo)
			{
				StringBuilder infoStr = new StringBuilder();
				infoStr.Append(string.Format("Created Phys to Log Lic Map, Count={0}", _physToLogLicenseMapInfos.Length));
				// Entries are listed only at verbose level. Info level reports just the count.
				if (LogicalLicenseBase.DebugSwitch.TraceVerbose && _physToLogLicenseMapInfos.Length > 0)
				{
					infoStr.Append(":");
					foreach (PhysToLogicalLicMapInfo<TEnum> mapInfo in _physToLogLicenseMapInfos)
					{
						infoStr.AppendLine();
						infoStr.Append("    ");
						infoStr.Append(mapInfo.ToString());
					}
				}
				// This is written under the property's debug category, so trace output can be
				// filtered per logical license.
				System.Diagnostics.Trace.WriteLine(infoStr.ToString(), DebugCategory);
			}
		}
		#endregion Construction

		#region Implementation
		/// <summary>
		/// Derived class must implement this.
		/// </summary>
		protected abstract PhysToLogicalLicMapInfo<TEnum>[] CreatePhysToLogicalLicenseMapInfos();

		/// <summary>
		/// Determine the value based upon the containment of the given physical license key.
		/// </summary>
		/// <param name="licenseKey"></param>
		protected override TEnum DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
		{
			// A key the handler cannot resolve contributes no flags, rather than failing the
			// evaluation.
			var physicalLicenseInfo = LicenseHandler.GetPhysicalLicenseInfo(licenseKey);
			if (physicalLicenseInfo == null)
			{
				return DefaultValue;
			}

			TEnum value = DefaultValue;

			// One key can match several map entries. Every match contributes its flag, so one key
			// may enable multiple features at once.
			foreach (PhysToLogicalLicMapInfo<TEnum> mapInfo in _physToLogLicenseMapInfos)
			{
				// If the incoming license matches this map entry,
				// add the associated flag to the result.
				if (mapInfo.IsMatch(physicalLicenseInfo))
				{
					value = CombineValues(value, mapInfo.Type);
				}
			}

			return value;
		}

		protected TEnum GetCustomerFeatures(FwRev release = null)
		{
			// The mask comes from InitialReleaseAttribute for the given release. A null release is
			// passed through to that helper unchanged.
			TEnum flags = InitialReleaseAttribute.GetCustomerFeatureMask<TEnum>(release);
			return flags;
		}

		protected TEnum GetBetaFeatures(FwRev release = null)
		{
			TEnum flags = InitialReleaseAttribute.GetBetaFeatureMask<TEnum>(release);
			return flags;
		}
		#endregion Implementation

		#region Member variables
		private PhysToLogicalLicMapInfo<TEnum>[] _physToLogLicenseMapInfos;
		#endregion Member variables

	}	// LogicalLicenseFlagsMapProperty<TEnum>

}   // Agilent.SA.LogicalLicenses
