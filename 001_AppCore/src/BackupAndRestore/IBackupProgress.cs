namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// The progress of the running backup, for whoever shows it.
    /// </summary>
    public interface IBackupProgress
    {
        event EventHandler<BackupAndRestoreProgressItem> ProgressChanged;

        void Report(BackupAndRestoreProgressItem progress);

        /// <summary>
        /// Reports an empty progress, so nothing of an earlier run shows.
        /// </summary>
        void Reset();
    }
}
