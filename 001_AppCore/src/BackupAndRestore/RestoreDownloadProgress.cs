/*
 * Passes each reported download value to ProgressChanged subscribers; with none, the report is
 * dropped.
 */
namespace App.Core.BackupAndRestore
{
    public class RestoreDownloadProgress : IRestoreDownloadProgress
    {
        public event EventHandler<int> ProgressChanged;

        public void Report(int value)
        {
            ProgressChanged?.Invoke(this, value);
        }
    }
}
