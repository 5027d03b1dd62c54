/*
 * Transfers one device file into a temp folder asynchronously, taking a cancellation token.
 */
namespace App.Core.CameraUpload
{
    public interface ICameraUploadFileTransferor
    {
        Task Transfer(FileEntry newItem, string tempFolder, ImportParameters parameters, CancellationToken ct);
    }
}
