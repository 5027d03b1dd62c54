namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Where a backed-up local item stands on the server.
    /// </summary>
    public interface IPathMapper
    {
        /// <summary>
        /// The remote path in this device's backup.
        /// </summary>
        string LocalAbsoluteToRemoteRelative(string localPath);

        /// <summary>
        /// The remote path in the backup with the given id.
        /// </summary>
        string LocalAbsoluteToRemoteRelativeByBackupId(string localPath, string backupId);
    }
}
