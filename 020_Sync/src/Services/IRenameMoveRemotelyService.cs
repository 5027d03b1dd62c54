/*
 * Asynchronously renames or moves a work item remotely and returns a SyncOperationResult.
 */
using System.Threading.Tasks;
using Common.DB.Models;
using Sync.Synchronization;

namespace Sync.Services
{
    public interface IRenameMoveRemotelyService
    {
        Task<SyncOperationResult> RenameMove(SyncPassWorkItem item);
    }
}
