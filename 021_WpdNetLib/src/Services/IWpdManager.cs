/*
 * Main entry point: list connected device ids, read one device's information, load its items, and
 * copy an item to a local path, reporting success.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WpdNet.Lib.Model;

namespace WpdNet.Lib.Services
{
    public interface IWpdManager
    {
        IList<string> GetConnectedDevices();

        WpdRootEntry LoadDeviceInformation(string deviceId);

        Task LoadDeviceItemsAsync(WpdRootEntry device, CancellationToken token);

        Task<bool> CopyFromDeviceToPathAsync(WpdRootEntry device, string itemId, string targetFullPath, CancellationToken token);
    }
}
