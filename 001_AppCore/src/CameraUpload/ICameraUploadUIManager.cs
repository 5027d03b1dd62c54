/*
 * Tries to start the camera upload process from the application arguments.
 */
namespace App.Core.CameraUpload
{
    public interface ICameraUploadUIManager
    {
        void TryBeginCameraUploadProcess(string[] applicationArgs);
    }
}
