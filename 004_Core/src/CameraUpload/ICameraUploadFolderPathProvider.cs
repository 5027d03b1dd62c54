/*
 * Gives the local camera upload folder path and a temporary folder path.
 */
namespace Core.CameraUpload
{
    public interface ICameraUploadFolderPathProvider
    {
        string GetLocalCameraUploadFolderPath();
        string GetTempFolderPath();
    }
}
