/*
 * Runs version migrations one after another to bring the stored settings up to date.
 * ExecuteMigrations reads the stored version and stops if it is blank. It then offers each
 * migration from the provider in turn. A migration runs only when its FromVersion matches the
 * current version, and afterwards the version moves on to its ToVersion. Any exception ends the
 * whole run and is only logged.
 */
using Common.Logging;
using System;
using App.Core.Migrations;

namespace App.Core.Services
{
    public class AppMigrator
    {
        private readonly ILogger _logger;
        private readonly ICommonSettingService _settingsService;
        private readonly IMigrationProvider _migrationProvider;
        private string _settingsVersion;

        public AppMigrator(ILogger logger, ICommonSettingService commonSettingService, IMigrationProvider migrationProvider)
        {
            _logger = logger;
            _settingsService = commonSettingService;
            _migrationProvider = migrationProvider;
        }

        private void ExecuteMigration(IVersionMigration migration)
        {
            if (!IsMigrationFromVersion(migration.FromVersion, _settingsVersion))
            {
                return;
            }

            _logger.Info("Execute migration from " + migration.FromVersion + " to " + migration.ToVersion);
            migration.Execute();
            // Recording ToVersion lets a later migration whose FromVersion equals it run in the
            // same pass, so the order the provider returns matters.
            UpdateVersionInSettings(migration.ToVersion);
        }

        private void UpdateVersionInSettings(string toVersion)
        {
            _settingsService.ReadAndUpdateVersionIfChanged(toVersion);
            _settingsVersion = toVersion;
            _logger.Info("Updated setting version. New version -> " + toVersion);
        }

        private static bool IsMigrationFromVersion(string fromVersion, string settingsVersion)
        {
            return settingsVersion.StartsWith(new Version(fromVersion).ToString(3));
        }

        public void ExecuteMigrations()
        {
            try
            {
                _settingsVersion = _settingsService.GetAssemblyVersion();
                _logger.Info("SettingsVersion is " + _settingsVersion);

                // A blank stored version counts as a fresh install, where no migration applies.
                if (IsInitialInstallation())
                {
                    return;
                }

                foreach (var migration in _migrationProvider.GetMigrations())
                {
                    ExecuteMigration(migration);
                }
            }
            catch (Exception e)
            {
               _logger.Info("Failed to proceed migrations", e);
            }
        }

        private bool IsInitialInstallation()
        {
            return string.IsNullOrWhiteSpace(_settingsVersion);
        }
    }
}
