/*
 * Runs as one migration step. It checks for the settings file under the app service's repositories
 * folder, then has the repository load it and save it straight back. Any exception is logged as a
 * warning and turned into a Failed result rather than thrown.
 */
using App.Core.Services;
using Common.Adapter;
using Common.Logging;
using Common.Services.AppService;
using Common.Services.SettingsRepository;

namespace App.Core.Migrations.Helper
{
    /// <summary>
    /// Rewrites settings.json through the settings repository, so options the current Settings no
    /// longer holds are dropped and the others keep their values. No settings file: nothing to do.
    /// </summary>
    public class ResetSettingsMigrationStep : IMigrationStep
    {
        private readonly ILogger _logger;
        private readonly ISettingsRepository _settingsRepository;
        private readonly IAppService _appService;
        private readonly IPath _path;
        private readonly IFile _file;

        public ResetSettingsMigrationStep(ILogger logger, ISettingsRepository settingsRepository, IAppService appService, IPath path, IFile file)
        {
            _logger = logger;
            _settingsRepository = settingsRepository;
            _appService = appService;
            _path = path;
            _file = file;
        }

        public MigrationResult Execute()
        {
            try
            {
                // Returning Success when the file is absent keeps a run without settings from
                // counting as a failed migration.
                if (!_file.Exists(_path.Combine(_appService.LocalApplicationDataRepositoriesFolderPath, SettingsRepository.SettingsFileName)))
                {
                    _logger.Info("No migration required, settings.json does not exist");
                    return MigrationResult.Success;
                }

                // The Load result goes straight to Save unchanged, so the rewrite comes entirely
                // from how the repository reads and writes.
                _settingsRepository.Save(_settingsRepository.Load());
                _logger.Info("Executed migration step " + GetType().Name);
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
