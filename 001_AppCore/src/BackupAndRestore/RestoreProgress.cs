/*
 * Keeps restore counters that workers set or add to in any order; Reset starts a fresh run, and
 * Report and GetProgressItem hand out snapshots that later updates don't reach.
 */
namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Counts the restore's files and bytes; downloads add bytes from their own threads, so the
    /// counts are kept under a lock and each report sends a copy.
    /// </summary>
    public class RestoreProgress : IRestoreProgress
    {
        private readonly object _lock = new object();
        private BackupAndRestoreProgressItem _progress = new BackupAndRestoreProgressItem();

        public event EventHandler<BackupAndRestoreProgressItem> ProgressChanged;

        public void Report()
        {
            // The snapshot is taken under the lock but the event is raised outside it, so handlers
            // run on the reporting thread without holding the lock.
            ProgressChanged?.Invoke(this, GetProgressItem());
        }

        public void Reset()
        {
            // Reset clears the totals as well as the current counts.
            lock (_lock) _progress = new BackupAndRestoreProgressItem();
        }

        public void AddFileProgress(int numberOfFiles)
        {
            lock (_lock) _progress.CurrentFiles += numberOfFiles;
        }

        public void SetTotalFiles(long totalFiles)
        {
            lock (_lock) _progress.TotalFiles = (int)totalFiles;
        }

        public void AddByteProgress(long bytes)
        {
            lock (_lock) _progress.CurrentBytes += bytes;
        }

        public void SetTotalBytes(long totalBytes)
        {
            lock (_lock) _progress.TotalBytes = totalBytes;
        }

        public BackupAndRestoreProgressItem GetProgressItem()
        {
            lock (_lock)
            {
                // The fields are copied one by one, so later changes to the counters don't reach
                // the returned object.
                return new BackupAndRestoreProgressItem
                {
                    CurrentFiles = _progress.CurrentFiles,
                    TotalFiles = _progress.TotalFiles,
                    CurrentBytes = _progress.CurrentBytes,
                    TotalBytes = _progress.TotalBytes
                };
            }
        }
    }
}
