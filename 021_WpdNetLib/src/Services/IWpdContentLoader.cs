/*
 * Fills a root device's entries asynchronously, honouring a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using WpdNet.Lib.Model;

namespace WpdNet.Lib.Services
{
    public interface IWpdContentLoader
    {
        Task LoadItemsForDeviceAsync(WpdRootEntry device, CancellationToken token);
    }
}
