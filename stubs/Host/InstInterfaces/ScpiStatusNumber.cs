// Stand-in for the instrument application's SCPI status numbers (Agilent.SA.InstInterfaces).
namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// SCPI error number that a posted message carries (the standard SCPI error codes).
    /// </summary>
    public enum ScpiStatusNumber
    {
        SystemError = -310,
        ExecutionError = -200
    }
}
