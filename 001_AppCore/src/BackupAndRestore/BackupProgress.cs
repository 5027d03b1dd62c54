/*
 * Raises ProgressChanged synchronously on the reporting thread for each report; Reset reports an
 * all-zero progress item.
 */
namespace App.Core.BackupAndRestore
{
    public class BackupProgress : IBackupProgress
    {
        public event EventHandler<BackupAndRestoreProgressItem> ProgressChanged;

        public void Report(BackupAndRestoreProgressItem progress)
        {
            ProgressChanged?.Invoke(this, progress);
        }

        public void Reset()
        {
            Report(new BackupAndRestoreProgressItem());
        }
    }
}
