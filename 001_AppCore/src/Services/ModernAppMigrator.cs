/*
 * Upgrades stored settings by running migrations in a chain. It loads the settings or falls back
 * to defaults, and it stops if the version is blank, treating that as a fresh install. It runs
 * each migration whose FromVersion matches the current version and saves that migration's
 * ToVersion. Finally it clears the temp folder and stamps the current app version. A failed
 * migration only logs a warning, and the version still moves on.
 */
using System;
using App.Core.Migrations;
using Common.Logging;
using Common.Services;
using Common.Services.SettingsRepository;
using Common.Services.SettingsService;

namespace App.Core.Services
{
	public class ModernAppMigrator
	{
		private readonly ILogger _logger;
		private readonly ISettingsRepository _settingsRepository;
		private readonly IAppVersionService _appVersionService;
		private readonly IMigrationProvider _migrationProvider;
		private readonly ITempFolder _tempFolder;

		public ModernAppMigrator(
			ISettingsRepository settingsRepository,
			IAppVersionService appVersionService,
			ILogger logger,
			IMigrationProvider migrationProvider,
			ITempFolder tempFolder)
		{
			_settingsRepository = settingsRepository;
			_appVersionService = appVersionService;
			_logger = logger;
			_migrationProvider = migrationProvider;
			_tempFolder = tempFolder;
		}

		public void ExecuteMigrations()
		{
			var loadSuccessful = _settingsRepository.TryLoadSetting(out var settings);
			if (!loadSuccessful)
			{
				settings = _settingsRepository.CreateDefaultSettings();
			}

			var settingsVersion = settings.AssemblyVersion;

			_logger.Info("Initial settings version: " + settingsVersion);

			// On a fresh install the temp folder is not cleared and no version is stamped.
			if (IsInitialInstallation(settingsVersion))
			{
				return;
			}

			foreach (var migration in _migrationProvider.GetMigrationsAfterNetChange())
			{
				if (ShouldExecuteMigration(migration.FromVersion, settingsVersion))
				{
					ExecuteMigration(migration);
					// Moving the local version forward lets the next migration in the provider's
					// order match. For example, 2.1.0 to 2.2.0 can be followed by 2.2.0 to 2.3.0
					// in the same pass.
					settingsVersion = migration.ToVersion;

					// The version is saved after each step, so if a later migration throws, the
					// stored version reflects the last one that completed.
					ReplaceSettingsVersion(settingsVersion);
				}
			}

			_tempFolder.Clear();
			// This final stamp replaces whatever version the chain reached with the running app's
			// version.
			ReplaceSettingsVersion(_appVersionService.GetVersion());
		}

		private void ExecuteMigration(IModernVersionMigration migration)
		{
			_logger.Info("Execute migration from " + migration.FromVersion + " to " + migration.ToVersion);
			var result = migration.Execute();
			if (result != MigrationResult.Success)
			{
				_logger.Warn("Migration: " + migration.GetType().FullName + " failed.");
			}
		}

		private static bool ShouldExecuteMigration(string fromVersion, string settingsVersion)
		{
			return settingsVersion.StartsWith(new Version(fromVersion).ToString(3));
		}

		private void ReplaceSettingsVersion(string toVersion)
		{
			_settingsRepository.ReplaceVersion(toVersion);
		}

		private static bool IsInitialInstallation(string settingsVersion)
		{
			return String.IsNullOrWhiteSpace(settingsVersion);
		}
	}
}
