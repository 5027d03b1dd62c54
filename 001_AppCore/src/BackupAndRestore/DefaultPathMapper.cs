namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// A local path is kept below the backup's files folder with its drive colon dropped and '/' as
    /// separator, the way a restore lays it out again: "C:\Docs\a.txt" becomes
    /// ".../files/C/Docs/a.txt".
    /// </summary>
    public class DefaultPathMapper : IPathMapper
    {
        private readonly IBackupRemotePathProvider _backupRemotePathProvider;

        public DefaultPathMapper(IBackupRemotePathProvider backupRemotePathProvider)
        {
            _backupRemotePathProvider = backupRemotePathProvider;
        }

        public string LocalAbsoluteToRemoteRelative(string localPath)
        {
            return $"{_backupRemotePathProvider.GetFilesDirectoryPath()}/{ToRemotePart(localPath)}";
        }

        public string LocalAbsoluteToRemoteRelativeByBackupId(string localPath, string backupId)
        {
            return $"{_backupRemotePathProvider.GetGlobalBackupDirectoryPath()}{backupId}/{BackupRemotePathProvider.FilesDirectoryName}/{ToRemotePart(localPath)}";
        }

        private static string ToRemotePart(string localPath)
        {
            return localPath.Replace(":", string.Empty).Replace('\\', '/').TrimStart('/');
        }
    }
}
