/*
 * Copies one item, by id, from a device to a local path and returns a result object.
 */
using System.Threading;
using System.Threading.Tasks;
using WpdNet.Lib.Model;

namespace WpdNet.Lib.Services
{
    public interface IDeviceTransferer
    {
        Task<DeviceTransferorResult> CopyFromDeviceToPathAsync(WpdRootEntry device, string itemId, string targetFullPath, CancellationToken token);
    }
}
