/*
 * Fetches the text content stored at a remote path, with cancellation support.
 */
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore.Downloading
{
    public interface IStringDownloader
    {
        Task<string> DownloadByPath(System.Threading.CancellationToken cancellationToken, string remotePath);
    }
}
