using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure;

namespace Core.Services
{
    [NoIocRegistrationRequired]
    public interface IDownloadService
    {
        /// <param name="existingFilePath">Path where the file should be downloaded to.</param>
        /// <param name="fileSize">Size of the file which is known to be already reserved on the destination device.</param>
        Task DownloadFileContent(CancellationToken ct, string existingFilePath, string pid, long fileSize);

        /// <summary>
        /// Downloads the file by its remote path rather than its pid, starting at the given offset.
        /// </summary>
        Task DownloadFileContentByPath(CancellationToken ct, string existingFilePath, string path, long offset, long fileSize);

        /// <summary>
        /// Returns the bytes from position begin up to bytesToRead in length.
        /// </summary>
        Task<byte[]> DownloadRange(CancellationToken ct, string pid, long begin, long bytesToRead);
    }
}
