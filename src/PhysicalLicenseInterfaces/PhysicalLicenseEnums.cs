using System;

namespace Agilent.SA.PhysicalLicenseInterfaces
{
    /// <summary>
    /// The kinds of user interface a physical license enables.
    /// </summary>
    [Flags]
    public enum EnablesUiType
    {
        None = 0,
        Full = 0x1,
        Constrained = 0x2,
        EnablesNoUi = 0x4,
        EnablesAnalyzerUi = 0x8,
        /// <summary>Trial and pre-release licenses.</summary>
        SpecialLicenseCase = 0x10,
    }

    /// <summary>
    /// The operating systems a license is available on; None is treated as no OS requirement.
    /// </summary>
    [Flags]
    public enum PhysicalLicenseOS
    {
        None = 0,
        Windows = 0x1,
        Linux = 0x2,
        All = Windows | Linux,
    }

    /// <summary>
    /// Named license groups; the name of a value is the license group id.
    /// </summary>
    public enum LicenseSpecialGroupEnum
    {
        None = 0,
        Unknown,
        ModuleUpgrade,
        DemoBundle,
        HwOptionTrial,
        VectorApps,
        FREQ_MASK_TRIG,
        REAL_TIME_ANALYSIS,
        FrequencyRangeGroup,
        FullCapabilityGroup,
        EnhPhaseNoiseLicenseGroup,
        INTERNAL_PREAMP,
        INT_TRACK_GEN,
        HardwareSupportsMeasurement,
        UnsupportedApplication,
        BaseLicense,
        Sa,
    }

    /// <summary>
    /// The state of a physical license. OK, Active and Licensed name the usable state Available.
    /// </summary>
    public enum PhysicalLicenseState
    {
        Unknown = 0,
        Unvalidated,
        NotLicensed,
        Available,
        /// <summary>Checked out.</summary>
        EnabledInUse,
        OK = Available,
        Active = Available,
        Licensed = Available,
    }

    public enum PhysicalLicenseEventType
    {
        Added,
        Removed,
        Changed,
        /// <summary>After a checkout.</summary>
        Validated,
        /// <summary>After a checkin.</summary>
        Returned,
    }

    /// <summary>
    /// The checkout state of a license at its provider.
    /// </summary>
    public enum PhysLicCheckoutState
    {
        UnAssigned,
        IsInTransaction,
        OutForInstrument,
    }

    /// <summary>
    /// Why a license is checked out, in rising precedence.
    /// </summary>
    public enum PhysLicCheckoutContextState
    {
        None = 0,
        Immediate,
        Measurement,
        Acquisition,
    }

    public enum PhysLicCheckoutContext
    {
        ImmediateOperationStart,
        MeasureStart,
        AcquisitionStart,
    }

    public enum PhysLicCheckinContext
    {
        ImmediateOperationEnd,
        MeasureEnd,
        AcquisitionEnd,
        Forced,
    }
}
