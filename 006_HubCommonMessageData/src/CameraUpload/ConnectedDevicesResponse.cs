using Hub.Common.MessageData;

using System.Collections.Generic;

namespace Hub.Common.MessageData.CameraUpload
{
    /// <summary>
    /// The portable devices connected now that camera upload can import from.
    /// </summary>
    public class ConnectedDevicesResponse : IHubMessageData
    {
        public List<ConnectedDevice> Devices { get; set; }
    }
}
