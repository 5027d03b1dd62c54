using App.Core.CameraUpload.Models;
using WpdNet.Lib.Model;

namespace App.Core.CameraUpload
{
    public interface IWpdEntryFetcher
    {
        /// <summary>
        /// Returns all the connected devices that can be selected to import from. Other connected devices are ignored.
        /// </summary>
        ICollection<WpdRootEntry> GetConnectedDevicesListing();

        /// <summary>
        /// Loads everything on the device; can run long, and the token cancels it.
        /// </summary>
        Task<FullyLoadedWpd> LoadContentAsync(WpdRootEntry rootEntry, CancellationToken token);
    }
}
