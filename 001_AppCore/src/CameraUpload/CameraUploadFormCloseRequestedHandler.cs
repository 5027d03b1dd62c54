/*
 * Signature for handlers of a request to close the camera upload form.
 */
namespace App.Core.CameraUpload
{
    public delegate void CameraUploadFormCloseRequestedHandler();
}
