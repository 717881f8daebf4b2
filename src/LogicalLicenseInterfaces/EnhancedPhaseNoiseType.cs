using System;

namespace Agilent.SA.Instrument
{
    /// <summary>
    /// Enhanced phase noise grades that are licensed (options EP0 to EP5).
    /// </summary>
    [Flags]
    public enum EnhancedPhaseNoiseType
    {
        None = 0,
        Option0 = 0x1,
        Option1 = 0x2,
        Option2 = 0x4,
        Option3 = 0x8,
        Option4 = 0x10,
        Option5 = 0x20,
    }
}
