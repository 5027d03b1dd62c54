using App.Core.CameraUpload.Settings;
using App.Core.CameraUpload.Models;

namespace App.Core.CameraUpload
{
    /// <summary>
    /// Can return null, so callers should handle that and catch exceptions from it.
    /// </summary>
    public interface IImportableDeviceFactory
    {
        /// <summary>
        /// It is possible, that the device will be null, if the item do not support any camera roll file scanning protocol at all.
        /// This can only ensured by trial and error, thus the device creation should be catched in the clients.
        /// </summary>
        ImportableDevice CreateImportableDevice(FullyLoadedWpd loadedWpd);
    }
}
