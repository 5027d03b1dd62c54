/*
 * Downloads one restore item into a given cache folder and returns a string result, with
 * cancellation support.
 */
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IRestoreFileDownloader
    {
        Task<string> DownloadFile(CancellationToken ct, RestoreItem restoreItem, string cacheFolderPath);
    }
}
