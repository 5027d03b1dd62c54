/*
 * Passed to CancelCurrentTask to tell a user cancel from a system one.
 */
namespace App.Core.CameraUpload
{
    public enum CameraUploadCancelReason { User, System }
}
