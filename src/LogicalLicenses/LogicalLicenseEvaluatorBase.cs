using System;
using System.Collections.Generic;
using System.Diagnostics;

using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;

using Agilent.SA.LogicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
	/// <summary>
	///		The result of the logical license evaluation
	///		<see cref="LogicalLicenseEvaluatorBase.EvaluateLicenses"/> function. 
	///		Indicates if the value changed, if any license was available, and the 
	///		version.
	///		Treat this as immutable once created.
	/// </summary>
	public sealed class LogLicEvalResult
	{
        /// <summary>
        /// maxVersion is wrapped in a new PhysicalLicenseVersion, so MaxVersion is always non-null.
        /// Later changes to the caller's instance do not affect this result.
        /// </summary>
        public LogLicEvalResult(bool changed = false, bool anyAvailable = false, 
			IPhysicalLicenseInfo preferredLic = null, PhysicalLicenseVersion maxVersion = null)
		{
			PropertyChanged = changed;
			AnyLicenseAvailable = anyAvailable;
			PreferredLicense = preferredLic;
			MaxVersion = new PhysicalLicenseVersion(maxVersion);
		}

		public bool PropertyChanged
		{
			get;
			private set;
		}

		public bool AnyLicenseAvailable
		{
			get;
			private set;
		}

		public PhysicalLicenseVersion MaxVersion
		{
			get;
			private set;
		}

		public IPhysicalLicenseInfo PreferredLicense
		{
			get;
			private set;
		}

		public override string ToString()
		{
			// PreferredLicense may be null when nothing was chosen, so it is guarded here.
			// MaxVersion needs no guard because the constructor always creates it.
			return string.Format("Changed={0}, Licensed={1}, Preferred={2}, MaxVer={3}",
				PropertyChanged ? "Y" : "N",
				AnyLicenseAvailable ? "Y" : "N",
				PreferredLicense == null ? "<null>" : PreferredLicense.Key.ToString(),
				MaxVersion.ToString());
		}
	}

	/// <summary>
	///		A base instance that is used to evaluate a set of license keys
	///		to determine the logical value and information of the license.
	/// </summary>
	public abstract class LogicalLicenseEvaluatorBase
	{
		#region Construction
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="debugName">
		///		Name to be used for debug. Allows for more granular control of
		///		debug trace output.
		/// </param>
		public LogicalLicenseEvaluatorBase(string debugName)
		{
			DebugName = debugName;
		}
		#endregion Construction

		#region Public Members
		/// <summary>
		/// Name used in the constructror for debug purposes only.
		/// </summary>
		public string DebugName
		{
			get;
			private set;
		}
		#endregion Public Members

		#region Implementation
		/// <summary>
		/// Evaluate a set of license keys to determine the current logical
		/// value that should be set.
		/// </summary>
		/// <param name="licenseKeys"></param>
		/// <returns>The result of the evaluation.</returns>
		public abstract LogLicEvalResult EvaluateLicenses(
			IEnumerable<PhysicalLicenseKey> licenseKeys);

		/// <summary>
		/// Debug category string to be used in debug trace statements.
		/// </summary>
		protected string DebugCategory
		{
            // The category combines the switch's display name with the evaluator's name, for
            // example "Switch[Name]". This lets trace output be filtered per property.
            get { return string.Format("{0}[{1}]", LogicalLicenseBase.DebugSwitch.DisplayName, DebugName); }
		}
		#endregion Implementation

		#region Helper members
		/// <summary>
		/// Singleton accessor for license handler instance.
		/// </summary>
		protected ILicenseHandler LicenseHandler
		{
			get
			{
				// The handler is fetched lazily on first use and cached for the life of this
				// evaluator.
				if (_licenseHandler == null)
				{
					_licenseHandler = LicenseHandlerHelper.GetLicenseHandler();
				}
				return _licenseHandler;
			}
		}
		#endregion Helper members

		#region Member variables
		private ILicenseHandler _licenseHandler;
		#endregion Member variables
	}

	/// <summary>
	///		A helper, intermediate class to evaluate a list of license keys to
	///		determine the logical value of the property.
	/// </summary>
	/// <typeparam name="TVal">Type of the logical property value</typeparam>
	public partial class LogicalLicenseEvaluator<TVal, TProp>
		: LogicalLicenseEvaluatorBase
		where TVal : IComparable
		where TProp : ILogicalLicenseProperty<TVal>
	{
		#region Construction
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="property">The logical license property.</param>
		public LogicalLicenseEvaluator(TProp property)
			: base(property.LogicalLicenseName)
		{
			// The evaluator's debug name is the property's logical license name, which is set by
			// the base constructor call.
			LogLicProperty = property;
		}
		#endregion Construction

		#region members
		/// <summary>
		/// Property referened.
		/// </summary>
		protected TProp LogLicProperty
		{
			get;
			private set;
		}
		#endregion members

		#region Implementation
		/// <summary>
		/// Helper function invoked by EvaluateLicenses to adjust which license
		/// to use as the preferred license.
		/// </summary>
		protected virtual LicenseEvalEntry UpdatePreferredLicense(LicenseEvalEntry currentPreferredLic, LicenseEvalEntry entry)
		{
			// Null and not-OK entries never replace the current choice. The current choice is
			// therefore returned unchanged, and it may be null.
			if (entry == null)
			{
				return currentPreferredLic;
			}

			if (!entry.OK)
			{
				return currentPreferredLic;
			}

			// The default implementation merely picks and saves the license with the
			// highest value; no conditionals.
			LicenseEvalEntry useLicense = currentPreferredLic;
			// The first usable entry always becomes the preferred license.
			if (useLicense == null)
			{
				useLicense = entry;
			}
			else if (entry.Value.CompareTo(currentPreferredLic.Value) > 0)
			{
				useLicense = entry;
			}

			return useLicense;
		}

		/// <summary>
		/// Apply dependencies.  Can be called if all licenses are invalid
		/// or non-existent.
		/// </summary>
		/// <param name="licenses"></param>
		protected virtual void ApplyDependencies(SortedDictionary<PhysicalLicenseKey, LicenseEvalEntry> licenses)
		{
			// The base implementation does nothing.
		}

		/// <summary>
		/// A simple structure holding the license and value.
		/// </summary>
		protected class LicenseEvalEntry : IComparable<LicenseEvalEntry>
		{
			public LicenseEvalEntry(IPhysicalLicenseInfo license, TVal value, bool ok = true)
			{
				PhysLicense = license;
				OK = ok;
				Value = value;
			}

			/// <summary>
			/// The physical license info
			/// </summary>
			public IPhysicalLicenseInfo PhysLicense
			{
				get;
				private set;
			}

			/// <summary>
			/// If true, this license is 'okay' to use.
			/// </summary>
			public bool OK
			{
				get;
				set;
			}

			/// <summary>
			/// The value relevant to this license
			/// </summary>
			public TVal Value
			{
				get;
				set;
			}

			/// <summary>
			/// Output description
			/// </summary>
			public override string ToString()
			{
				return string.Format("{0}: OK={1}, Value={2}", PhysLicense.Key.ToString(), OK ? "Y" : "N", Value.ToString());
			}

			/// <summary>
			/// Compare this entry to another; matches using the physical license key.
			/// </summary>
			/// <param name="other">Other entry to compare to.</param>
			public int CompareTo(LicenseEvalEntry other)
			{
				// Ordering and equality use only the physical key. Two entries with the same key
				// but different values compare as equal. CompareTo dereferences other without a
				// null check.
				return PhysLicense.Key.CompareTo(other.PhysLicense.Key);
			}
		}
		#endregion
	}

	/// <summary>
	/// A helper implementation of a LogicalLicenseEvaluator for the LogicalLicenseNoProperty property 
	/// that is used for option licensing (independent of model or FW revision)
	/// </summary>
	public class LogLicDefaultEvaluator : LogicalLicenseEvaluator<int, LogicalLicenseNoProperty>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="property">The logical property.</param>
		public LogLicDefaultEvaluator(LogicalLicenseNoProperty property)
			: base (property)
		{
		}
	}

	/// <summary>
	/// A helper implementation of a LogicalLicenseEvaluator for LogicalLicenseFlagsMapProperty properties.
	/// </summary>
	/// <typeparam name="TEnum">Type of the flags property value.</typeparam>
	/// <typeparam name="TProp">Type of the logical property</typeparam>
	public class LogLicFlagMapEvaluatorWithBaseFeature<TEnum, TProp>
		: LogicalLicenseEvaluator<TEnum, TProp>
		where TEnum : struct, IComparable, IFormattable, IConvertible
		where TProp : LogicalLicenseFlagsMapProperty<TEnum>
	{
		#region Construction
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="property">The logical property.</param>
		/// <param name="baseFeature">The base feature mask value</param>
		public LogLicFlagMapEvaluatorWithBaseFeature(TProp property, TEnum baseFeature)
			: base(property)
		{
			// BaseFeature is a mask. A license counts as base only when IsSet finds these bits in
			// its value.
			BaseFeature = baseFeature;
		}

		/// <summary>
		/// The set of bit flags that indicate that the base functionality is licensed.
		/// </summary>
		public TEnum BaseFeature
		{
			get;
			private set;
		}
        #endregion Construction

        #region Implementation
        /// <summary>
        /// Check and mark any extensions as invalid if a base feature is not licensed.
        /// </summary>
        protected override void ApplyDependencies(
            SortedDictionary<PhysicalLicenseKey, LicenseEvalEntry> licenses)
        {
            bool baseLicensed = false;
            // One base license anywhere in the set is enough to keep every extension enabled.
            foreach (LicenseEvalEntry entry in licenses.Values)
            {
                if (LogLicProperty.IsSet(entry.Value, BaseFeature))
                {
                    baseLicensed = true;
                    break;
                }
            }

            // Disable the remaining extension licenses since they are dependent
            // upon the baseline license.
            if (!baseLicensed)
            {
                // With no base license, every entry is marked not OK, not just the extensions.
                // UpdatePreferredLicense then skips all of them, so nothing can be preferred. An
                // empty dictionary changes nothing.
                foreach (LicenseEvalEntry entry in licenses.Values)
                {
                    entry.OK = false;
                    if (LogicalLicenseBase.DebugSwitch.TraceInfo)
                    {
                        System.Diagnostics.Trace.WriteLine(
                            string.Format("Base functionality not licensed, disabling: {0}", entry), DebugCategory);
                    }
                }
            }
        }

        /// <summary>
        /// Helper function invoked by EvaluateLicenses to adjust which license
        /// to use as the preferred license.
        /// </summary>
        protected override LicenseEvalEntry UpdatePreferredLicense(
            LicenseEvalEntry currentPreferredLic, LicenseEvalEntry entry)
        {
            if (entry == null)
            {
                return currentPreferredLic;
            }

            // Don't use it as the preferred license if it is not OK
            if (!entry.OK)
            {
                return currentPreferredLic;
            }

            // Don't use it as the preferred license if it doesn't have a base feature mask set
            if (!LogLicProperty.IsSet(entry.Value, BaseFeature))
            {
                return currentPreferredLic;
            }

            // The base rule then picks the highest value among the base-carrying licenses.
            return base.UpdatePreferredLicense(currentPreferredLic, entry);
        }
        #endregion Implementation
    }

} // Agilent.SA.LogicalLicenses
