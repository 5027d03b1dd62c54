using Updater.Common.Services;
using System;

namespace Updater.App.Services
{
    /// <summary>
    /// The app life cycle controller interface.
    /// </summary>
    public interface ILifeCycleController
    {
        /// <summary>
        /// Exits the app because a wrong app start.
        /// </summary>
        void ExitDueToUpdaterIsAlreadyRunning();

        /// <summary>
        /// Exits the app due to config or signature validation error.
        /// </summary>
        void ExitDueToValidationError();

        /// <summary>
        /// Exits the app due no available update.
        /// </summary>
        void ExitDueToNoUpdate();

        /// <summary>
        /// Exits the app due to user rejection of a mandatory update.
        /// </summary>
        void ExitDueToUserRejectionOfMandatoryUpdate();

        /// <summary>
        /// Exits the app due to user rejection of a non-mandatory update.
        /// </summary>
        void ExitDueToUserRejectionOfUpdate();

        /// <summary>
        /// Exits the app due to an download error.
        /// </summary>
        void ExitDueToDownloadError();

        /// <summary>
        /// Exits the app due to system version no longer supported.
        /// </summary>
        void ExitDueToSystemVersionNoLongerSupported();

        /// <summary>
        /// Exits this instance due to a fatal error.
        /// </summary>
        /// <param name="exception">The exception.</param>
        void ExitDueToFatalError(Exception exception);

        /// <summary>
        /// Exits this instance with successfully.
        /// </summary>
        void ExitWithSuccess();

        /// <summary>
        /// Exits the due to the maintenance service error.
        /// </summary>
        void ExitDueToErrorInMaintenanceService(UpdaterStatusCode statusCode);

        /// <summary>
        /// Exits the due to an errors from maintenance service during self update.
        /// </summary>
        /// <param name="statusCode"></param>
        void ExitDueToErrorInMaintenanceServiceDuringSelfUpdate(UpdaterStatusCode statusCode);

        /// <summary>
        /// Restarts the updater.
        /// </summary>
        void RestartUpdater();

        /// <summary>
        /// Checks if another instance of the updater process is currently running to avoid multiple updates starting at the same time.
        /// </summary>
        /// <returns>True if another process is currently running, otherwise false</returns>
        bool ProcessAlreadyRunning();

        /// <summary>
        /// Blocks execution until maintenance service update has finished one way or another. Must be called before calling continueAfterMaintenanceUpdateAction
        /// </summary>
        void WaitForMaintenanceServiceAndContinueUpdate();

        /// <summary>
        /// Sets the action that should be called after the maintenance service has been updated
        /// </summary>
        Action ContinueAfterMaintenanceServiceUpdateAction { set; }
    }
}
