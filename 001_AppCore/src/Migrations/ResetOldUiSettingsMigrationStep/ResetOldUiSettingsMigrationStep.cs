/*
 * Resets the saved UI language so the app follows the system language. Execute loads the settings,
 * sets Culture to AvailableAppLanguages.System as an int, and saves them. If loading or saving
 * throws, the error is logged as a warning and the step returns MigrationResult.Failed instead of
 * propagating the exception.
 */
using System;
using App.Core.Services;
using Common.Enumerations;
using Common.Logging;
using Common.Services.SettingsRepository;
using Common.Services.SettingsService;

namespace App.Core.Migrations.ResetOldUiSettingsMigrationStep
{
    public class ResetOldUiSettingsMigrationStep : IMigrationStep
    {
        private readonly ILogger _logger;
        private readonly ISettingsRepository _settingsRepository;

        public ResetOldUiSettingsMigrationStep(ILogger logger, ISettingsRepository settingsRepository)
        {
            _logger = logger;
            _settingsRepository = settingsRepository;
        }

        public MigrationResult Execute()
        {
            try
            {
                var settings = _settingsRepository.Load();
                settings.Culture = (int)AvailableAppLanguages.System;
                _settingsRepository.Save(settings);

                return MigrationResult.Success;
            }
            catch (Exception e)
            {
                _logger.Warn("Failed to execute migration step " + GetType().Name, e);
                return MigrationResult.Failed;
            }
        }
    }
}
