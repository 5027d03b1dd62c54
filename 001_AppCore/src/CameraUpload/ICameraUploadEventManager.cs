/*
 * Camera upload event hub: each event sits beside a method with its handler's arguments, for
 * reporting close requests, state changes and import progress.
 */
namespace App.Core.CameraUpload
{
    public interface ICameraUploadEventManager
    {
        event CameraUploadFormCloseRequestedHandler OnCameraUploadCloseRequested;

        void RequestCameraUploadFormClose();

        event CameraUploadStateChangedHandler OnCameraUploadStateChanged;

        void StateChanged(CameraUploadProcessState oldState, CameraUploadProcessState newState);

        event CameraUploadImportProgressHandler OnCameraUploadImportProgressChanged;

        void BroadcastImportProgress(CameraUploadTransferResult result);
    }
}
