/*
 * Builds an ImportableDevice from a loaded device, using the device's ToString text as the name.
 * Id, name and serial are each null when WpdItem is null.
 */
using App.Core.CameraUpload.Models;

namespace App.Core.CameraUpload
{
    public class ImportableDeviceFactory : IImportableDeviceFactory
    {
        public ImportableDevice CreateImportableDevice(FullyLoadedWpd loadedWpd)
        {
            return new ImportableDevice(loadedWpd.WpdItem?.DeviceId, loadedWpd.WpdItem?.ToString(), loadedWpd.WpdItem?.SerialNumber?.ToString());
        }
    }
}
