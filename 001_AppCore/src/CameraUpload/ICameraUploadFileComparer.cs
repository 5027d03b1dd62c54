/*
 * Compares a temp file with a final file to tell whether they differ.
 */
namespace App.Core.CameraUpload
{
    public interface ICameraUploadFileComparer
    {
        bool FilesAreDifferent(string tempFilePath, string finalFilePath);
    }
}
