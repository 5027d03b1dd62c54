namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Turns a backed-up file or folder entry into one restore item with a single relative restore
    /// path.
    /// </summary>
    public class RestoreItemFactory : IRestoreItemFactory
    {
        private readonly IPathMapper _pathMapper;

        public RestoreItemFactory(IPathMapper pathMapper)
        {
            _pathMapper = pathMapper;
        }

        public RestoreItem Create(BackupItem backupItem, Backup backup)
        {
            RestoreItem restoreItem = new RestoreItem
            {
                SizeInBytes = backupItem.SizeInBytes,
                FileSystemType = backupItem.FileSystemType,
                RelativeRestorePaths = { FormerLocalPathToRelativeRestorePath(backupItem.LocalPath) },
                ApiPath = GenerateApiPath(backupItem, backup),
            };

            return restoreItem;
        }

        private string GenerateApiPath(BackupItem backupItem, Backup backup)
        {
            return _pathMapper.LocalAbsoluteToRemoteRelativeByBackupId(backupItem.LocalPath, backup.Id);
        }

        private static string FormerLocalPathToRelativeRestorePath(string formerLocalPath)
        {
            // Removing the drive colon makes a rooted path relative, e.g. "C:\Docs\a.txt" becomes
            // "C\Docs\a.txt", so it nests under the restore folder; outside Windows the leading "/" goes.
            return formerLocalPath.Replace(":", string.Empty).TrimStart('/');
        }
    }
}
