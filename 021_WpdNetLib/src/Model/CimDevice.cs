/*
 * Plain data holder linking a device's ids and serial number to drive letters.
 */
namespace WpdNet.Lib.Model
{
    public class CimDevice
    {
        public string CimDeviceId { get; set; }
        public string PnpDeviceId { get; set; }
        public string SerialNumber { get; set; }
        public string[] DriveLetters { get; set; }
    }
}
