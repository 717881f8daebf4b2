/*
 * Turns a physical license key's option code into an export-restricted flag and builds hardware
 * licenses on top of that flag. ExportRestrictedProperty compares the key's option with the two
 * codes its owner supplies. ExportRestrictedLogicalLicense exposes the result as ExportRestricted
 * and latches, under _termStaticStateLock, whether it was ever true, so a later return to
 * unrestricted makes RequiresExit true. FrequencyMaskTrigger and RealTimeAnalysisHardware pass
 * their own code pairs and create the property in CreatePropertyAndEvaluator, which must run
 * before ExportRestricted is read. The remaining classes only hand an option string and a name to
 * SimpleHwLogicalLicense.
 */
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.Util;
using System;
using System.Diagnostics;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Boolean property that is true only for a key carrying the restricted option; the base
    /// receives false as its default value.
    /// </summary>
    public class ExportRestrictedProperty : LogicalLicenseBoolProperty
    {
        /// <summary>
        /// Both codes are matched with string.Equals, so the match is exact and case-sensitive.
        /// </summary>
        protected readonly string EXPORT_UNRESTRICTED_OPTION_CODE;
        protected readonly string EXPORT_RESTRICTED_OPTION_CODE;

        public ExportRestrictedProperty(string logLicName, string unrestrictedOpt, string restrictedOpt)
            : base(logLicName, false)
        {
            EXPORT_UNRESTRICTED_OPTION_CODE = unrestrictedOpt;
            EXPORT_RESTRICTED_OPTION_CODE = restrictedOpt;
        }

        /// <summary>
        /// Returns false when there is no license info, the key has no option, the option is the
        /// unrestricted code, or the option is anything else; only an exact restricted-code match
        /// gives true. For example, with FrequencyMaskTrigger's codes, "FT2" yields true and "FT1"
        /// yields false.
        /// </summary>
        protected override bool DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
        {
            IPhysicalLicenseInfo licenseInfo = LicenseHandler.GetPhysicalLicenseInfo(licenseKey);
            if (null == licenseInfo) return false;

            // A key without an option cannot be classified, so it counts as unrestricted.
            if (!licenseInfo.FeatureData.UsesOption) return false;

            string option = licenseInfo.FeatureData.Option;

            bool val;
            if (option.Equals(EXPORT_UNRESTRICTED_OPTION_CODE)) val = false;
            else if (option.Equals(EXPORT_RESTRICTED_OPTION_CODE)) val = true;
            else
            {
                // The assert fires only in debug builds; release builds treat an unknown option as
                // unrestricted.
                Debug.Assert(false, "Unexpected export restriction option.");
                val = false;
            }

            return val;
        }
    }

    /// <summary>
    /// Base for hardware licenses whose behaviour depends on an export-restricted flag and on
    /// whether that flag has ever been set.
    /// </summary>
    public abstract class ExportRestrictedLogicalLicense : HwLogicalLicenseWithTermination
    {
        #region Properties

        protected readonly string EXPORT_UNRESTRICTED_OPTION_CODE;
        protected readonly string EXPORT_RESTRICTED_OPTION_CODE;

        /// <summary>
        /// Latch that becomes true the first time ExportRestricted is seen true; nothing in this
        /// class clears it. It is read and written under _termStaticStateLock.
        /// </summary>
        protected bool _everExportRestricted;

        /// <summary>
        /// Assigned by each subclass's CreatePropertyAndEvaluator and null until then, so reading
        /// ExportRestricted earlier throws.
        /// </summary>
        protected ExportRestrictedProperty _expRestrictedProperty;

        public bool ExportRestricted
        {
            get { return _expRestrictedProperty.Value; }
        }

        #endregion

        /// <summary>
        /// Stores the feature names and both option codes, then registers the license under the
        /// given special group.
        /// </summary>
        protected ExportRestrictedLogicalLicense(string featureName,
            string displayFeature,
            LicenseSpecialGroupEnum group,
            string unrestrictedOpt,
            string restrictedOpt)
        {
            Feature = featureName;
            DisplayFeature = displayFeature;
            EXPORT_UNRESTRICTED_OPTION_CODE = unrestrictedOpt;
            EXPORT_RESTRICTED_OPTION_CODE = restrictedOpt;
            AddId(group);
        }

        #region Method Overrides

        /// <summary>
        /// Reports a change when the base reports one or when restriction is seen for the first
        /// time. For example, the first call with ExportRestricted true flips the latch from false
        /// to true and returns true; later calls return only the base result.
        /// </summary>
        protected override bool RecordHighFunctionality()
        {
            // The base record is taken first, so it is kept even when this method also reports a
            // restriction change.
            bool isDiff = base.RecordHighFunctionality();

            lock (_termStaticStateLock)
            {
                if (ExportRestricted && !_everExportRestricted)
                {
                    _everExportRestricted = true;
                    isDiff = true;
                }
            }

            return isDiff;
        }

        protected override string HighFunctionalityDisplayText
        {
            // Appends the latch value to the base text, for example "..., ever restricted = True".
            get { return base.HighFunctionalityDisplayText + ", ever restricted = " + _everExportRestricted; }
        }

        protected override bool RequiresExit
        {
            get
            {
                // Taking the same lock as RecordHighFunctionality keeps the latch check consistent
                // with the update.
                lock (_termStaticStateLock)
                {
                    // Once restricted and now unrestricted forces an exit whatever the base says.
                    if (_everExportRestricted && !ExportRestricted) return true;
                }

                // Otherwise the base decides; the lock is already released here.
                return base.RequiresExit;
            }
        }

        #endregion
    }

    /// <summary>
    /// Supplies its own unrestricted and restricted codes, which are also used to build the
    /// property.
    /// </summary>
    public class FrequencyMaskTrigger : ExportRestrictedLogicalLicense
    {
        private const string UNRESTRICTED_CODE = "FT1";
        private const string RESTRICTED_CODE = "FT2";

        public FrequencyMaskTrigger()
            : base("FrequencyMaskTrigger",
                "Freq Mask Trigger",
                LicenseSpecialGroupEnum.FREQ_MASK_TRIG,
                UNRESTRICTED_CODE,
                RESTRICTED_CODE)
        {
        }

		protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
		{
			// GetType().Name names the property, so a subclass would report its own type name.
			_expRestrictedProperty = new ExportRestrictedProperty(GetType().Name, UNRESTRICTED_CODE, RESTRICTED_CODE);
			property = _expRestrictedProperty;
			evaluator = new LogicalLicenseEvaluator<bool, ExportRestrictedProperty>(_expRestrictedProperty);
		}
    }

    /// <summary>
    /// Same pattern as FrequencyMaskTrigger, with its own pair of codes and special group.
    /// </summary>
    public class RealTimeAnalysisHardware : ExportRestrictedLogicalLicense
    {
        private const string UNRESTRICTED_CODE = "RT1";
        private const string RESTRICTED_CODE = "RT2";

        public RealTimeAnalysisHardware()
            : base("RealTimeAnalysisHW",
                "Real-time SA",
                LicenseSpecialGroupEnum.REAL_TIME_ANALYSIS,
                UNRESTRICTED_CODE,
                RESTRICTED_CODE)
        {
        }

		protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
		{
			// The property is stored in _expRestrictedProperty as well as returned, because
			// ExportRestricted and the overrides read it.
			_expRestrictedProperty = new ExportRestrictedProperty(GetType().Name, UNRESTRICTED_CODE, RESTRICTED_CODE);
			property = _expRestrictedProperty;
			evaluator = new LogicalLicenseEvaluator<bool, ExportRestrictedProperty>(_expRestrictedProperty);
		}
    }
    /// <summary>
    /// Real Time Link
    /// </summary>
    public class RealTimeLink : SimpleHwLogicalLicense
    {
        public RealTimeLink()
            : base("RTL", "RealTimeLink")
        {

        }
    }
    /// <summary>
    /// Real Time Streaming
    /// </summary>
    public class RealTimeStreaming : SimpleHwLogicalLicense
    {
        public RealTimeStreaming()
            : base("RTS", "RealTimeStreaming")
        {

        }
    }

	/// <summary>
	/// RF IO
	/// </summary>
	public class RFIO : SimpleHwLogicalLicense
	{
		public RFIO()
			: base("RFO", "RFIO")
		{
		}
	}

	/// <summary>
	/// RF 75 Ohm
	/// </summary>
	public class Rf75Ohm : SimpleHwLogicalLicense
	{
		public Rf75Ohm()
			: base("C75", "Rf75Ohm")
		{
			// Registers a second id in addition to the option string passed to the base
			// constructor.
			AddId("H7N");
		}
	}

	public class ExcludeLaunchingPrograms : SimpleHwLogicalLicense
	{
		public ExcludeLaunchingPrograms()
			: base("SF1", "ExcludeLaunchingPrograms")
		{
		}
	}

    public class DisableDiskAcess : SimpleHwLogicalLicense
    {
        public DisableDiskAcess()
            : base("SF2", "DisableDiskAccess")
        {
        }
    }

	/// <summary>
	/// SignalSource 
	/// </summary>
	public class SignalSource : SimpleHwLogicalLicense
	{
		public SignalSource()
			: base("SRC", "SignalSource")
		{
		}
	}

    public class ExtSoftwareLicenseUtility : SimpleHwLogicalLicense
    {
        public ExtSoftwareLicenseUtility()
            : base("D24", "ExtSoftwareLicenseUtility")
        {
        }
    }
}
