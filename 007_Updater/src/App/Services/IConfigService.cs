using Updater.App.Models;
using Updater.Common.Models;

namespace Updater.App.Services
{
    /// <summary>
    /// The configuration service interface.
    /// </summary>
    public interface IConfigService
    {
        /// <summary>
        /// Gets or sets the app configuration.
        /// </summary>
        /// <value>The app configuration.</value>
        AppConfig AppConfig { get; set; }

        /// <summary>
        /// Gets or sets the system configuration.
        /// </summary>
        /// <value>The system configuration.</value>
        SystemConfig SystemConfig { get; set; }

        /// <summary>
        /// Gets or sets the update configuration.
        /// </summary>
        /// <value>The update configuration.</value>
        UpdateConfigPayload UpdateConfigPayload { get; set; }

        /// <summary>
        /// Gets or sets the updater update configuration.
        /// </summary>
        /// <value>The update configuration.</value>
        UpdaterUpdateConfigPayload UpdaterUpdateConfigPayload { get; set; }

        /// <summary>
        /// Gets or sets the update configuration.
        /// </summary>
        /// <value>The update configuration.</value>
        UpdateServiceUpdateConfigPayload UpdateServiceUpdateConfigPayload { get; set; }

        /// <summary>
        /// Loads the app configuration and the system configuration.
        /// </summary>
        void LoadConfigs();

        /// <summary>
        /// Checks whether an update is available.
        /// </summary>
        /// <returns><c>true</c> if an update is available, <c>false</c> otherwise.</returns>
        bool UpdateAvailable();

        /// <summary>
        /// Checks whether the updater is out dated.
        /// </summary>
        /// <returns><c>true</c> if an update is available, <c>false</c> otherwise.</returns>
        bool SelfUpdateAvailable();

        /// <summary>
        /// Checks whether the maintenance service is out dated.
        /// </summary>
        /// <returns><c>true</c> if an update is available, <c>false</c> otherwise.</returns>
        bool MaintenanceServiceSelfUpdateAvailable();

        /// <summary>
        /// Checks whether the system version is supported.
        /// </summary>
        /// <returns><c>true</c> if the system version is supported, <c>false</c> otherwise.</returns>
        bool IsSystemVersionSupported();
    }
}
