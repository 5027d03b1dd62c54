/*
 * Asks to start camera upload for the device named by DeviceId.
 */
using Hub.Common.MessageData;

namespace Hub.Common.MessageData.CameraUpload
{
    public class StartCameraUpload : IHubMessageData
    {
        public string DeviceId { get; set; }
    }
}
