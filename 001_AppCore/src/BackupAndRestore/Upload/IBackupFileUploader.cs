/*
 * Uploads a backup item's content under a pid, starting at an offset that defaults to 0, with
 * cancellation support.
 */
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore.Upload
{
    public interface IBackupFileUploader
    {
        Task UploadFileContent(CancellationToken ct, BackupItem item, string pid, long offset = 0);
    }
}
