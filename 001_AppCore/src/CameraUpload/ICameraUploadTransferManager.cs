/*
 * Imports a list of new files and reports the outcome as a transfer result.
 */
namespace App.Core.CameraUpload
{
    public interface ICameraUploadTransferManager
    {
        Task<CameraUploadTransferResult> ImportFiles(IList<FileEntry> newItems, ImportParameters parameters, CancellationToken token);
    }
}
