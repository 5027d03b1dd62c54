using Updater.App.Models;
using Updater.Common.Models;

namespace Updater.App.Services
{
    /// <summary>
    /// Provides an interface for version check-related methods.
    /// </summary>
    public interface IVersionChecker
    {
        /// <summary>
        /// Checks whether a new version is available.
        /// </summary>
        /// <param name="appConfig">The application configuration.</param>
        /// <param name="updateConfigPayload">The update configuration.</param>
        /// <returns><c>true</c> if a new version is available, <c>false</c> otherwise.</returns>
        bool NewVersionAvailable(AppConfig appConfig, UpdateConfigPayload updateConfigPayload);

        /// <summary>
        /// Checks whether a new version is available.
        /// </summary>
        /// <param name="appConfig">The application configuration.</param>
        /// <param name="updaterUpdateConfigPayload">The update configuration.</param>
        /// <returns><c>true</c> if a new version is available, <c>false</c> otherwise.</returns>
        bool NewUpdaterVersionAvailable(AppConfig appConfig, UpdaterUpdateConfigPayload updaterUpdateConfigPayload);

        /// <summary>
        /// Checks whether a new version is available.
        /// </summary>
        /// <param name="appConfig">The application configuration.</param>
        /// <param name="updateServiceUpdateConfigPayload">The update configuration.</param>
        /// <returns><c>true</c> if a new version is available, <c>false</c> otherwise.</returns>
        bool NewMaintenanceServiceVersionAvailable(AppConfig appConfig, UpdateServiceUpdateConfigPayload updateServiceUpdateConfigPayload);

        /// <summary>
        /// Checks whether the system version is newer than the minimum supported version and
        /// that it is not newer than the version in which the updates stopped.
        /// </summary>
        /// <param name="systemConfig">The system configuration.</param>
        /// <param name="minSystemVersionRequired">Whether a minimum system version is required.</param>
        /// <param name="minSystemVersion">The minimum system version.</param>
        /// <returns><c>true</c> if the system is supported, <c>false</c> otherwise.</returns>
        bool SystemVersionCheck(SystemConfig systemConfig, bool minSystemVersionRequired, string minSystemVersion);
    }
}
