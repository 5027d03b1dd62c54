/*
 * Gives the full path of the backup configuration JSON file by passing its fixed file name to the
 * per-user local app data folder provider.
 */
using Common.Services.PathProvider;

namespace App.Core.BackupAndRestore
{
    public class BackupSettingsJsonPathProvider : IBackupSettingsJsonPathProvider
    {
        private readonly ILocalAppDataUserAccountFolderPathProvider _localAppDataUserAccountFolderPathProvider;

        public BackupSettingsJsonPathProvider(ILocalAppDataUserAccountFolderPathProvider localAppDataUserAccountFolderPathProvider)
        {
            _localAppDataUserAccountFolderPathProvider = localAppDataUserAccountFolderPathProvider;
        }

        public string FileName => "backup_config.json";
        /// <summary>
        /// Resolved on each read rather than stored.
        /// </summary>
        public string FilePath => _localAppDataUserAccountFolderPathProvider.FullPathOf(FileName);
    }
}
