/*
 * Asynchronously handles a file work item, with cancellation, and returns a SyncOperationResult.
 */
using System.Threading;
using System.Threading.Tasks;
using Sync.Synchronization;

namespace Sync.Services;

public interface ISizeChashFileService
{
    Task<SyncOperationResult> HandleFile(SyncPassWorkItem item, CancellationToken ct);
}
