// Stand-in for the instrument application's life-cycle service (Keysight.Ccl.Api).
namespace Keysight.Ccl.Api
{
    /// <summary>
    /// Ends (or restarts) the application.
    /// </summary>
    public interface IHostLifeCycle
    {
        /// <summary>Whether Exit restarts the application.</summary>
        bool XSARestart { get; set; }

        /// <summary>Whether Exit asks the user to confirm.</summary>
        bool IsConfirmationMessageNeeded { get; set; }

        /// <summary>Asks the application to exit.</summary>
        void Exit();
    }
}
