/*
 * Root of a device's entry tree with its Id fixed to "DEVICE". It carries the device-level
 * properties and a COM device object created per instance. Its flags are read by WpdManager:
 * IsConnected decides disconnecting, IsContentFetched skips a repeat item load, and
 * IsLockedSamsungDevice records one load failure.
 */
using PortableDeviceApiLib;
using WpdNet.Lib.Model.Properties.Device;

namespace WpdNet.Lib.Model
{
    public class WpdRootEntry : BaseWpdEntry
    {
        public WpdRootEntry(string deviceId)
            : base("DEVICE")
        {
            DeviceId = deviceId;
            ComDeviceObject = new PortableDeviceClass();
        }

        public string DeviceId { get; set; }
        public PortableDeviceClass ComDeviceObject { get; }

        public Properties.ContentTypeProperty ContentType { get; set; }

        public DeviceTypeProperty DeviceType { get; set; }
        public FirmwareVersionProperty FirmwareVersion { get; set; }
        public FriendlyNameProperty FriendlyName { get; set; }
        public ManufacturerProperty Manufacturer { get; set; }
        public ModelProperty Model { get; set; }
        public SerialNumberProperty SerialNumber { get; set; }

        public CimDevice CimDevice { get; set; }
        public bool IsConnected { get; set; }
        public bool IsContentFetched { get; set; }

        /// <summary>
        /// Uses the first non-blank of FriendlyName then Model, trimmed, else DeviceId, else empty.
        /// For example, a blank friendly name and a model of " X1 " give "X1".
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(FriendlyName?.Value))
            {
                return FriendlyName.Value.Trim();
            }

            if (!string.IsNullOrWhiteSpace(Model?.Value))
            {
                return Model.Value.Trim();
            }

            return DeviceId ?? string.Empty;
        }

        public bool IsLockedSamsungDevice { get; set; }
    }
}
