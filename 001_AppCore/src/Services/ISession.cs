using Common.Enumerations;

namespace App.Core.Services
{
    /// <summary>
    /// Session lifecycle, covering initialization, login, logout and shutdown.
    /// </summary>
    public interface ISession
    {
        /// <summary>
        /// The current session state of the app
        /// </summary>
        SessionStateValue CurrentSessionState { get; }

        /// <summary>
        /// Initialization and definition of the start procedure
        /// </summary>
        Task Initialize();

        /// <summary>
        /// Resumes initialization after the user logs in.
        /// </summary>
        Task ContinueInitializationAfterLogin();

        /// <summary>
        /// Resumes initialization after the welcome step.
        /// </summary>
        Task ContinueInitializationAfterWelcome();

        /// <summary>
        /// Does uninitialization at app shutdown
        /// </summary>
        void Uninitialize(bool isLogout);

        /// <summary>
        /// Performs a log out with the given message and leads to uninitialize
        /// </summary>
        void Logout(string logoutMessage);

        /// <summary>
        /// Returns true when the app has finished the initialization
        /// </summary>
        bool IsInitialStartDone { get; }

        /// <summary>
        /// Returns true when the logout is in progress
        /// </summary>
        bool LogoutInProgress { get; }

        /// <summary>
        /// True while initialization is in progress.
        /// </summary>
        bool IsInitializing { get; }

        /// <summary>
        /// Central handling of exceptions raised within the session.
        /// </summary>
        Task HandleException(Exception exception);
    }
}
