/*
 * Asynchronously updates a file remotely for one SyncPassWorkItem, and supports cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Sync.Services;

public interface ILocalToRemoteService
{
    Task UpdateFileRemotely(Synchronization.SyncPassWorkItem item, CancellationToken cancellationToken);
}
