/*
 * Cancellation notice for camera upload, with a single KillWindow flag.
 */
using Hub.Common.MessageData;

namespace Hub.Common.MessageData.CameraUpload
{
    public class CameraUploadCancelled : IHubMessageData
    {
        public bool KillWindow { get; set; }
    }
}
