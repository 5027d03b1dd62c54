/*
 * Outcome of a camera upload transfer; Unknown is the first, default value.
 */
namespace App.Core.CameraUpload
{
    public enum CameraUploadTransferResultStatus
    {
        Unknown,
        Finished,
        DeviceNotConnected,
        NotEnoughSpace,
        Cancelled,
        FatalError
    }
}
