/*
 * Forwards each reported integer to the ProgressChanged subscribers synchronously; with none
 * subscribed, a report does nothing.
 */
namespace App.Core.BackupAndRestore
{
    public class BackupUploadProgress : IBackupUploadProgress
    {
        public event EventHandler<int> ProgressChanged;

        public void Report(int value)
        {
            ProgressChanged?.Invoke(this, value);
        }
    }
}
