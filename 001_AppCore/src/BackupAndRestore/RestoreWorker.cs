/*
 * Runs one restore pass: it logs the backup's schema version, clears earlier restore errors, and
 * creates the restore folder unless the restore was already started. It then hands the work to the
 * restore executor and shows a completion notification with or without errors. Cleanup is
 * separate: it removes the cache folder, ignoring any failure, and then clears the current restore
 * settings.
 */
using App.Core.BackupAndRestore.ErrorHandling;
using App.Core.Notifications;
using Common.Enumerations;
using Common.Logging;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public class RestoreWorker : IRestoreWorker
    {
        private readonly ILogger _logger;

        private readonly IErrorController _errorController;

        private readonly IRestorePreparator _restorePreparator;

        private readonly IRestoreExecutor _restoreExecutor;

        private readonly ICurrentRestoreSettings _currentRestoreSettings;

        private readonly IUiNotificationService _uiNotificationService;

        public RestoreWorker(
            ILogger logger,
            IErrorController errorController,
            IRestorePreparator restorePreparator,
            IRestoreExecutor restoreExecutor,
            ICurrentRestoreSettings currentRestoreSettings,
            IUiNotificationService uiNotificationService)
        {
            _logger = logger;
            _errorController = errorController;
            _restorePreparator = restorePreparator;
            _restoreExecutor = restoreExecutor;
            _currentRestoreSettings = currentRestoreSettings;
            _uiNotificationService = uiNotificationService;
        }

        public async Task Execute(CancellationToken ct)
        {
            _logger.Info($"{nameof(RestoreWorker)}: Attempting to restore a backup with schema version '{_currentRestoreSettings.CurrentBackup.Version}'. " +
                         $"Current app backup and restore schema version is '1.0'.");

            // Clearing first means the check after execution sees only errors from this run.
            _errorController.ResetRestoreErrors();

            // A restore that is already started keeps its existing folder instead of creating a
            // new one.
            if (_currentRestoreSettings.IsRestoreStarted == false)
            {
                CreateRestoreFolder();
            }

            await _restoreExecutor.Execute(ct);

            if (_errorController.GetRestoreErrors().Any())
            {
                _uiNotificationService.ShowRestoreCompletedWithErrorsUiNotification(_currentRestoreSettings.CurrentBackup.Name);
            }
            else
            {
                // Only the last folder name is shown; a selected path of C:\Data\Restore\ gives
                // Restore.
                var restoreFolder = ExtractRestoreFolderFromPath(_currentRestoreSettings.SelectedRestorePath);
                _uiNotificationService.ShowRestoreCompletedUiNotification(_currentRestoreSettings.CurrentBackup.Name, restoreFolder);
            }
        }

        private void CreateRestoreFolder()
        {
            try
            {
                _restorePreparator.CreateRestoreFolder();
            }
            catch (PathTooLongException)
            {
                // The path error is recorded and the user notified before rethrowing, because the
                // exception ends Execute before the normal notification.
                _errorController.AddRestoreError(OperationExecutionError.PathTooLong, _currentRestoreSettings.CurrentRestorePath);
                _uiNotificationService.ShowRestoreCompletedWithErrorsUiNotification(_currentRestoreSettings.CurrentBackup.Name);
                throw;
            }
        }

        private string ExtractRestoreFolderFromPath(string path)
        {
            var splitPath = path.Split(Path.DirectorySeparatorChar);
            if (splitPath.Length == 0)
            {
                return "";
            }
            // Trailing separators produce empty segments, which are skipped, and a path with no
            // non-empty segment makes Last throw InvalidOperationException. Only the platform's
            // directory separator is split on.
            return splitPath.Last(s => !string.IsNullOrEmpty(s));
        }

        public void Cleanup()
        {
            // A failure to remove the cache is swallowed, so the settings are cleared regardless.
            try
            {
                _restorePreparator.RemoveCacheFolder();
            }
            catch
            {
            }

            _currentRestoreSettings.Clear();
        }
    }
}
