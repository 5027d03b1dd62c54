/*
 * Asynchronously checks whether the API is available, with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Sync.SyncEngine
{
    public interface IWebSocketConnectionSupervisor
    {
        Task<bool> IsApiAvailable(CancellationToken cancellationTokenSource);
    }
}
