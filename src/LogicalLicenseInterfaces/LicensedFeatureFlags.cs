using System;

namespace Agilent.SA.LogicalLicenseInterfaces
{
    /// <summary>
    /// Noise floor extension modes that are licensed (NoiseFloorExtension).
    /// </summary>
    [Flags]
    public enum NoiseFloorExtensionType
    {
        NO_NOISE_FLOOR_EXTENSIONS = 0,
        /// <summary>Option NFE.</summary>
        PREAMP_NOT_BYPASSED = 0x1,
        /// <summary>Option NF2 (with preamp output extension).</summary>
        PREAMP_BYPASSED = 0x2,
    }

    /// <summary>
    /// FPGA images that may be loaded (FpgaCapabilities).
    /// </summary>
    [Flags]
    public enum FpgaLicensedFeatures
    {
        None = 0,
        /// <summary>Option FS2.</summary>
        SweepFpgaImage = 0x1,
        /// <summary>The EMC application (6141).</summary>
        EmcFpgaImage = 0x2,
        /// <summary>Option TDS.</summary>
        FF2_TDS_LoaderFPGAImage = 0x4,
    }

    /// <summary>
    /// What external digitizer control is licensed for: the EDC option itself and the IF outputs
    /// it can be used with.
    /// </summary>
    [Flags]
    public enum ExternalDigitizerControlLicensedFeatures
    {
        None = 0,
        /// <summary>Option CR3.</summary>
        SecondIfOut = 0x1,
        /// <summary>Option CRP.</summary>
        ArbitraryIfOut = 0x2,
        /// <summary>Option CRW.</summary>
        ExternalIfOut = 0x4,
        /// <summary>Options H1G and B1G.</summary>
        ExternalIfOut1GHzBW = 0x8,
        /// <summary>Option EDC.</summary>
        OscilloscopeDigitizer = 0x10,

        /// <summary>
        /// Every IF output EDC can be used with; any one of them satisfies EDC's prerequisites.
        /// </summary>
        EdcSupportedIfOut = SecondIfOut | ArbitraryIfOut | ExternalIfOut | ExternalIfOut1GHzBW,

        /// <summary>
        /// EDC itself. Since any one IF output satisfies the prerequisites, no single IF-out bit is
        /// required here; the property only holds flags while a prerequisite is licensed, and
        /// ExternalDigitizerControl.IsAnyEdcSupportedIFOutLicensed asks for the IF outputs.
        /// </summary>
        Edc = OscilloscopeDigitizer,
    }
}
