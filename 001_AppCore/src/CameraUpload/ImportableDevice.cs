/*
 * The identity of a device for import: its id, display name and serial number. It counts as valid
 * only when the id is not blank.
 */
namespace App.Core.CameraUpload
{
    public class ImportableDevice
    {
        public ImportableDevice(string id, string name, string serialNumber)
        {
            Id = id;
            Name = name;
            SerialNumber = serialNumber;
        }

        public string Name { get; }

        public string SerialNumber { get; }

        public string Id { get; }

        public bool IsValid => !string.IsNullOrWhiteSpace(Id);
    }
}
