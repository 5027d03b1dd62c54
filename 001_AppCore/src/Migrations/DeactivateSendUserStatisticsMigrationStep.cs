/*
 * Turns off the SendUserStatistics flag in the stored settings JSON as a one-off migration step.
 * Execute resolves the settings path, reads the file and deserializes it into the private Settings
 * shape. It writes the file back only when the flag is still true. A missing file and an
 * already-false flag both count as success with nothing written, so running the step again changes
 * nothing. Any exception along the way is logged as a warning and reported as Failed rather than
 * thrown.
 */
using JetBrains.Annotations;
using System;
using System.IO;
using Core.Properties;
using App.Core.HubCommunication.Synchronization.SubscriptionExtractor;
using App.Core.Migrations.Helper;
using App.Core.Services;
using Common.Adapter;
using Common.Logging;

namespace App.Core.Migrations
{
    public class DeactivateSendUserStatisticsMigrationStep : IMigrationStep
    {
        /// <summary>
        /// Mirror of the settings file used for the read-modify-write. The file is written back
        /// from an instance of this class, so a setting that must survive the rewrite needs a
        /// property here.
        /// </summary>
        [UsedImplicitly]
        private class Settings
        {
            public bool MadeFirstSteps { get; set; }
            public int Culture { get; set; }
            public bool UseSystemAutostart { get; set; }
            public bool ShowOverlayIcons { get; set; }
            public string AssemblyVersion { get; set; }
            public bool SendUserStatistics { get; set; }
            public bool ShowBalloonMessages { get; set; }
            public bool UseNoProxy { get; set; }
            public bool UseAutoProxy { get; set; }
            public bool UseManualProxy { get; set; }
            public bool UseProxyLogin { get; set; }
            public string ProxyServer { get; set; }
            public int ProxyPort { get; set; }
            public string ProxyUsername { get; set; }
            public string ProxyPassword { get; set; }
            public bool UploadSpeedNotLimited { get; set; }
            public bool UploadSpeedLimitedTo { get; set; }
            public int UploadSpeedLimit { get; set; }
            public bool DownloadSpeedNotLimited { get; set; }
            public bool DownloadSpeedLimitedTo { get; set; }
            public int DownloadSpeedLimit { get; set; }
            public string LastKnownUser { get; set; }
            public bool UseSilentUpdates { get; set; }
        }

        private readonly IRepositoryPathProvider _repositoryPathProvider;
        private readonly ILogger _logger;
        private readonly IFile _file;
        private readonly IJsonConvert _jsonConvert;
        /// <summary>
        /// Folder name passed to GetSettingsPath to resolve where the settings file lives.
        /// </summary>
        private readonly string _localAppDataFolderName;

        public DeactivateSendUserStatisticsMigrationStep(
            IRepositoryPathProvider repositoryPathProvider,
            ILogger logger,
            IJsonConvert jsonConvert,
            string localAppDataFolderName,
            IFile file
        )
        {
            _repositoryPathProvider = repositoryPathProvider;
            _logger = logger;
            _localAppDataFolderName = localAppDataFolderName;
            _jsonConvert = jsonConvert;
            _file = file;
        }

        public MigrationResult Execute()
        {
            try
            {
                var settingsPath = _repositoryPathProvider.GetSettingsPath(_localAppDataFolderName);
                // A missing settings.json ends as Success here, instead of ReadAllText throwing
                // and the step ending as Failed.
                if (!SettingsExist(settingsPath))
                {
                    _logger.Info("No migration required, settings.json does not exist");
                    return MigrationResult.Success;
                }

                var settings = GetSettings(settingsPath);
                // If deserialization yields null, this access throws and the catch below returns
                // Failed.
                if (!settings.SendUserStatistics)
                {
                    _logger.Info("No migration required, SendUserStatistics already set to false");
                    return MigrationResult.Success;
                }
                _logger.Info("Execute migration DeactivateSendUserStatisticsMigrationStep");

                // Only this flag is changed; every other property keeps the value just read.
                settings.SendUserStatistics = false;
                SaveSettings(settings, settingsPath);

                return MigrationResult.Success;
            }
            catch (Exception ex)
            {
                // Errors from path lookup, reading, parsing or writing all end here, and nothing
                // is rethrown, so callers only ever see the Failed result.
                _logger.Warn("Failed to execute migration step DeactivateSendUserStatisticsMigrationStep", ex);
                return MigrationResult.Failed;
            }
        }

        private void SaveSettings(Settings settings, string settingsPath)
        {
            var settingsString = _jsonConvert.SerializeObject(settings);
            _file.WriteAllText(settingsPath, settingsString);
        }

        private Settings GetSettings(string settingsPath)
        {
            var content = _file.ReadAllText(settingsPath);
            return _jsonConvert.DeserializeObject<Settings>(content);
        }

        private static bool SettingsExist(string settingsPath)
        {
            return File.Exists(settingsPath);
        }
    }
}
