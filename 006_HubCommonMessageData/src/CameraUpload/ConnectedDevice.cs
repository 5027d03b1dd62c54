/*
 * One portable device in ConnectedDevicesResponse: its id, display name and drive letters.
 */
using System.Collections.Generic;

namespace Hub.Common.MessageData.CameraUpload
{
    public class ConnectedDevice
    {
        public string DeviceId { get; set; }
        public string DeviceDisplayName { get; set; }
        public List<string> DriveLetters { get; set; }
    }
}
