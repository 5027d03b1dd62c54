/*
 * Carries one device id for the camera upload blacklist message.
 */
using Hub.Common.MessageData;

namespace Hub.Common.MessageData.CameraUpload
{
    public class BlacklistDeviceData : IHubMessageData
    {
        public string DeviceId { get; set; }
    }
}
