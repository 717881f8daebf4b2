// Stand-in for the instrument application's message display service (Agilent.SA.InstInterfaces).
namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// Shows warnings and errors to the user.
    /// </summary>
    public interface IMessageService
    {
        /// <summary>Posts the catalog message messageKey of resourceManager, formatted with args.</summary>
        void PostWarningMsg(ScpiStatusNumber status, object resourceManager, string messageKey, object[] args);

        /// <summary>Posts an error message text.</summary>
        void PostErrorMsg(ScpiStatusNumber status, string message);
    }
}
