/*
 * Asynchronously handles a changed size or chash for a work item, with cancellation, and returns a
 * SyncOperationResult.
 */
using System.Threading;
using System.Threading.Tasks;
using Sync.Synchronization;

namespace Sync.Services
{
    public interface ISizeChashService
    {
        Task<SyncOperationResult> HandleChangedSizeChash(SyncPassWorkItem item, CancellationToken ct);
    }
}
