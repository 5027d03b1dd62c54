/*
 * Prepares the folder a restore writes into and removes its cache afterwards. CreateRestoreFolder
 * first stores a free path in the shared restore settings, built from the selected location plus a
 * folder name formatted from the current backup. It then creates that folder and the cache folder
 * the settings report, marking the cache hidden. RemoveCacheFolder deletes the cache recursively.
 */
using App.Core.Services;
using Common.Adapter;
using System.IO;

namespace App.Core.BackupAndRestore
{
    public class RestorePreparator : IRestorePreparator
    {
        private readonly IDirectory _directory;
        private readonly ICurrentRestoreSettings _currentRestoreSettings;
        private readonly IRestoreNameFormatter _restoreNameFormatter;

        public RestorePreparator(
            IDirectory directory,
            ICurrentRestoreSettings currentRestoreSettings,
            IRestoreNameFormatter restoreNameFormatter)
        {
            _directory = directory;
            _currentRestoreSettings = currentRestoreSettings;
            _restoreNameFormatter = restoreNameFormatter;
        }

        public void CreateRestoreFolder()
        {
            SelectFreeRestorePath();
            CreateDirectories();
        }

        private void SelectFreeRestorePath()
        {
            GetDefaultRestorePath();

            // Numbering starts only when the default name is already taken.
            if (_directory.Exists(_currentRestoreSettings.CurrentRestorePath))
            {
                GetAlternativeRestorePath();
            }
        }

        private void CreateDirectories()
        {
            // Relies on SelectFreeRestorePath having set CurrentRestorePath first.
            _directory.CreateDirectory(_currentRestoreSettings.CurrentRestorePath);
            var cacheDirectory = _directory.CreateDirectory(_currentRestoreSettings.CurrentRestoreCachePath);
            cacheDirectory.Attributes |= FileAttributes.Hidden;
        }

        private void GetDefaultRestorePath()
        {
            var folderName = GetRestoreFolderName();
            _currentRestoreSettings.CurrentRestorePath = Path.Combine(_currentRestoreSettings.SelectedRestorePath, folderName);
        }

        private void GetAlternativeRestorePath()
        {
            var number = 1;
            string restorePath;
            do
            {
                // Suffixes are appended to the default path, not chained: if D:\R\Backup and
                // D:\R\Backup (1) exist, the result is D:\R\Backup (2).
                restorePath = _currentRestoreSettings.CurrentRestorePath + $" ({number})";
                number++;
            } while (_directory.Exists(restorePath));

            _currentRestoreSettings.CurrentRestorePath = restorePath;
        }

        private string GetRestoreFolderName()
        {
            return _restoreNameFormatter.GetDirectoryNameLegalFormattedName(_currentRestoreSettings.CurrentBackup);
        }

        public void RemoveCacheFolder()
        {
            // The delete is recursive, so all cached content goes with the folder.
            _directory.Delete(_currentRestoreSettings.CurrentRestoreCachePath,true);
        }
    }
}
