/*
 * Loads the local application config, downloads and validates the update config, and loads the
 * system config. The results are kept in public properties that the availability and support
 * checks read. LoadConfigs must run first, because the other public methods use the AppConfig,
 * SystemConfig and payloads it sets. When a download or validation step fails, it clears the main
 * stored configs and then throws.
 */
using System;
using System.Globalization;

using Updater.Common.Adapter;
using Updater.Common.Models;
using Updater.Common.Services;

using Updater.App.Models;
using Updater.App.Adapter.CurrentThread;
using Updater.App.Exceptions;

namespace Updater.App.Services
{
    public class ConfigService : IConfigService
    {
        private readonly IAppConfigHandler _appConfigHandler;
        private readonly ICurrentThread _currentThread;
        private readonly IDownloader _downloader;
        private readonly ISystemConfigHandler _systemConfigHandler;
        private readonly IVersionChecker _versionChecker;
        private readonly IVersionFactory _versionFactory;
        private readonly IUpdateConfigHandler _updateConfigHandler;

        /// <summary>
        /// Filled by LoadConfigs. MinimumSystemVersionRequired is null when the downloaded config
        /// supplies no value, and IsSystemVersionSupported then answers false.
        /// </summary>
        public string MinimumSystemVersion { get; set; }
        public bool? MinimumSystemVersionRequired { get; set; }
        public AppConfig AppConfig { get; set; }
        public SystemConfig SystemConfig { get; set; }
        public UpdateConfigPayload UpdateConfigPayload { get; set; }
        public UpdaterUpdateConfigPayload UpdaterUpdateConfigPayload { get; set; }
        public UpdateServiceUpdateConfigPayload UpdateServiceUpdateConfigPayload { get; set; }

        public ConfigService(
            IAppConfigHandler appConfigHandler,
            ICurrentThread currentThread,
            IDownloader downloader,
            ISystemConfigHandler systemConfigHandler,
            IVersionChecker versionChecker,
            IVersionFactory versionFactory,
            IUpdateConfigHandler updateConfigHandler)
        {
            _appConfigHandler = appConfigHandler;
            _currentThread = currentThread;
            _downloader = downloader;
            _systemConfigHandler = systemConfigHandler;
            _versionChecker = versionChecker;
            _versionFactory = versionFactory;
            _updateConfigHandler = updateConfigHandler;
        }

        public void LoadConfigs()
        {
            AppConfig = _appConfigHandler.LoadAppConfig();
            if (!_appConfigHandler.IsAppConfigValid(AppConfig))
            {
                ResetConfigs();
                throw new InvalidConfigurationException("AppConfig is invalid");
            }

            // Sets the current thread's UI culture from the validated language. CultureInfo throws
            // for a name it does not recognize.
            _currentThread.CurrentUICulture = new CultureInfo(AppConfig.Language);

            UpdateConfig updateConfig;
            try
            {
                updateConfig = _downloader.DownloadUpdateConfig();
            }
            catch (DownloadException)
            {
                // Clears the stored configs, then rethrows the same DownloadException with its
                // stack trace.
                ResetConfigs();
                throw;
            }

            // Loaded before the null check, but validated only after the update config has been
            // accepted and copied.
            SystemConfig = _systemConfigHandler.LoadSystemConfig();

            if (updateConfig == null)
            {
                ResetConfigs();
                throw new InvalidConfigurationException("Config is null");
            }

            if (!_updateConfigHandler.IsUpdateConfigValid(updateConfig))
            {
                ResetConfigs();
                throw new InvalidConfigurationException("UpdateConfig is invalid");
            }

            // Copied only after the update config has passed its null and validity checks.
            // IsUpdateConfigPayloadValid below then checks the copied payload.
            MinimumSystemVersion = updateConfig.MinimumSystemVersion;
            MinimumSystemVersionRequired = updateConfig.MinimumSystemVersionRequired;
            UpdateConfigPayload = updateConfig.UpdateConfigPayload;
            UpdaterUpdateConfigPayload = updateConfig.UpdaterUpdateConfigPayload;
            UpdateServiceUpdateConfigPayload = updateConfig.UpdateServiceUpdateConfigPayload;

            if (!_systemConfigHandler.IsSystemConfigValid(SystemConfig))
            {
                ResetConfigs();
                throw new InvalidConfigurationException("SystemConfig is invalid");
            }

            if (!_updateConfigHandler.IsUpdateConfigPayloadValid(UpdateConfigPayload))
            {
                ResetConfigs();
                throw new InvalidConfigurationException("UpdateConfigPayload is invalid");
            }

            // Must come last, because IsMandatory reads AppConfig and the three payloads set above
            // and writes its result back into the payload.
            UpdateConfigPayload.Mandatory = IsMandatory();
        }

        /// <summary>
        /// Mandatory if the payload already says so, if LastMandatoryUpdate compares greater than
        /// the installed AppConfig.Version, or if the updater or the maintenance service has a
        /// newer version. The || evaluation stops at the first true. For example, a payload with
        /// Mandatory false and a LastMandatoryUpdate newer than the installed version becomes
        /// mandatory.
        /// </summary>
        private bool IsMandatory()
        {
            var lastMandatoryVersion = _versionFactory.New(UpdateConfigPayload.LastMandatoryUpdate);
            var appVersion = _versionFactory.New(AppConfig.Version);

            return UpdateConfigPayload.Mandatory ||
                   lastMandatoryVersion.CompareTo(appVersion) > 0 ||
                   SelfUpdateAvailable() ||
                   MaintenanceServiceSelfUpdateAvailable();
        }

        /// <summary>
        /// Nulls AppConfig, SystemConfig, UpdateConfigPayload and UpdateServiceUpdateConfigPayload.
        /// The other properties keep their values.
        /// </summary>
        private void ResetConfigs()
        {
            AppConfig = null;
            SystemConfig = null;
            UpdateConfigPayload = null;
            UpdateServiceUpdateConfigPayload = null;
        }

        public bool UpdateAvailable()
        {
            return _versionChecker.NewVersionAvailable(AppConfig, UpdateConfigPayload);
        }

        public bool SelfUpdateAvailable()
        {
            return _versionChecker.NewUpdaterVersionAvailable(AppConfig, UpdaterUpdateConfigPayload);
        }

        public bool MaintenanceServiceSelfUpdateAvailable()
        {
            return _versionChecker.NewMaintenanceServiceVersionAvailable(AppConfig, UpdateServiceUpdateConfigPayload);
        }

        /// <summary>
        /// Without a required flag from the update config, the system counts as unsupported.
        /// </summary>
        public bool IsSystemVersionSupported()
        {
            if (MinimumSystemVersionRequired == null)
            {
                return false;
            }

            return _versionChecker.SystemVersionCheck(SystemConfig, MinimumSystemVersionRequired.Value, MinimumSystemVersion);
        }
    }
}
