/*
 * Asynchronously handles a changed parent pid and nhash for a work item, given the local parent,
 * and returns a SyncOperationResult.
 */
using System.Threading.Tasks;
using Common.DB.Models;
using Sync.Synchronization;

namespace Sync.Services
{
    public interface INhashPidService
    {
        Task<SyncOperationResult> HandleChangedParentPidAndNhash(SyncPassWorkItem item, LocalMember localMemberParent);
    }
}
