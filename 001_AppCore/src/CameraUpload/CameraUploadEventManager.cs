/*
 * Relays camera-upload signals: each method raises its matching event with the given arguments. It
 * does nothing when no handler is attached. Handlers run synchronously on the caller's thread, in
 * subscription order.
 */
namespace App.Core.CameraUpload
{
    public class CameraUploadEventManager : ICameraUploadEventManager
    {
        public event CameraUploadFormCloseRequestedHandler OnCameraUploadCloseRequested;
        public void RequestCameraUploadFormClose()
        {
            OnCameraUploadCloseRequested?.Invoke();
        }

        public event CameraUploadStateChangedHandler OnCameraUploadStateChanged;
        public void StateChanged(CameraUploadProcessState oldState, CameraUploadProcessState newState)
        {
            OnCameraUploadStateChanged?.Invoke(oldState, newState);
        }

        public event CameraUploadImportProgressHandler OnCameraUploadImportProgressChanged;

        public void BroadcastImportProgress(CameraUploadTransferResult result)
        {
            OnCameraUploadImportProgressChanged?.Invoke(result);
        }
    }
}
