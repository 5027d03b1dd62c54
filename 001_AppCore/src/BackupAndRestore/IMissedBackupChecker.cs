namespace App.Core.BackupAndRestore
{
    public interface IMissedBackupChecker
    {
        /// <summary>
        /// True when a scheduled backup came due while the last restore ran, which blocks backups.
        /// </summary>
        bool BackupWasMissed();
    }
}
