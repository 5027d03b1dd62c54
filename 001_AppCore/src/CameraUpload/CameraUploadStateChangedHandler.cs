/*
 * Handler signature receiving the process state before and after a change.
 */
namespace App.Core.CameraUpload
{
    public delegate void CameraUploadStateChangedHandler(CameraUploadProcessState oldState, CameraUploadProcessState newState);
}
