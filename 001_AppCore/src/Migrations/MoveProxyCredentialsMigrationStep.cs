/*
 * Moves proxy credentials out of the settings file into the app credential store. Execute loads
 * the raw settings through MigrationSettingsRepository and decrypts the stored proxy password. It
 * hands username and password to IAppCredentials, then saves settings rebuilt without either
 * credential field. A missing settings file or empty credentials leave everything untouched and
 * still count as Success; any other exception yields Failed.
 */
using Common.Adapter;
using Common.AppCredentialManagement;
using Common.Extensions;
using Common.Logging;
using Common.Services.AppService;
using Common.Services.SettingsService;
using System;

namespace App.Core.Migrations
{
    public class MoveProxyCredentialsMigrationStep : Services.IMigrationStep
    {
        private IFile _file;
        private IAppService _appService;
        private IPath _path;
        private ISettingsFactory _settingsFactory;
        private IJsonConvert _jsonConvert;
        private ISettingsEncryption _settingsEncryption;
        private IAppCredentials _appCredentials;
        private ILogger _logger;

        public MoveProxyCredentialsMigrationStep(ILogger logger, IFile file, IAppService appService, IPath path, ISettingsFactory settingsFactory, IJsonConvert jsonConvert, ISettingsEncryption settingsEncryption, IAppCredentials appCredentials)
        {
            _file = file;
            _appService = appService;
            _path = path;
            _settingsFactory = settingsFactory;
            _jsonConvert = jsonConvert;
            _settingsEncryption = settingsEncryption;
            _appCredentials = appCredentials;
            _logger = logger;
        }

        public Services.MigrationResult Execute()
        {
            try
            {
                MigrationSettingsRepository settingsRepository = new MigrationSettingsRepository(_logger, _file, _appService, _path, _settingsFactory, _jsonConvert);
                _logger.Info("MoveProxyCredentialsMigrationStep: Start migration");
                // False means no settings file exists, so there is nothing to move.
                if (settingsRepository.LoadSettingsToMigrate(out var currentSettings))
                {
                    string proxyUserName = currentSettings.ProxyUsername;
                    string unencryptedProxyPassword = DecryptProxyPassword(currentSettings);
                    // With both values empty the settings file is not rewritten, so it keeps
                    // whatever empty proxy fields it had.
                    if (proxyUserName.IsNullOrEmpty() && unencryptedProxyPassword.IsNullOrEmpty())
                    {
                        _logger.Info("MoveProxyCredentialsMigrationStep: No proxy credentials found");
                        return Services.MigrationResult.Success;
                    }
                    // Credentials are stored before the settings are saved: if storing throws, the
                    // save never happens and the file still holds the old credentials.
                    _appCredentials.SetProxyCredentials(proxyUserName, unencryptedProxyPassword);

                    settingsRepository.Save(MigrationSettingsToSettings(currentSettings));
                }
                return Services.MigrationResult.Success;

            }
            catch (Exception e)
            {
                _logger.Error("MoveProxyCredentialsMigrationStep: Unexpected error", e);
                return Services.MigrationResult.Failed;
            }
        }
        /// <summary>
        /// Copies every MigrationSettings value except ProxyUsername and ProxyPassword, which is
        /// how the saved settings lose the credentials just moved.
        /// </summary>
        private Settings MigrationSettingsToSettings(MigrationSettings migrationSettings)
        {
            return new Settings
            {
                AssemblyVersion = migrationSettings.AssemblyVersion,
                Culture = migrationSettings.Culture,
                UseNoProxy = migrationSettings.UseNoProxy,
                UseAutoProxy = migrationSettings.UseAutoProxy,
                UseManualProxy = migrationSettings.UseManualProxy,
                UseProxyLogin = migrationSettings.UseProxyLogin,
                ProxyServer = migrationSettings.ProxyServer,
                ProxyPort = migrationSettings.ProxyPort,
                LastKnownUser = migrationSettings.LastKnownUser,
                UseShellExtensions = migrationSettings.UseShellExtensions
            };
        }

        /// <summary>
        /// Yields an empty string for a null or empty stored password and the plain password
        /// otherwise; a decryption failure also becomes an empty string, so the username is still
        /// moved but with an empty password.
        /// </summary>
        private string DecryptProxyPassword(MigrationSettings settings)
        {
            try
            {
                if (settings.ProxyPassword.IsNullOrEmpty())
                {
                    return settings.ProxyPassword ?? string.Empty;
                }

                return _settingsEncryption.DecryptProxyPassword(settings.ProxyPassword);
            }
            catch (Exception e)
            {
                // Replace with empty password, cannot find old password
                _logger.Warn("Failed to decrypt proxy password. Replace with empty", e);
                return string.Empty;
            }
        }
    }
}
