/*
 * Two async creation entry points that each return a SyncOperationResult and accept cancellation.
 * CreateOnFilesystem has the same parameters as ICreateLocallyService.Create. L2RCreateOperation
 * takes the parent, the local member and its path.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.DB.Models;
using Sync.Synchronization;

namespace Sync.Services
{
    public interface ICreatedHandler
    {
        Task<SyncOperationResult> CreateOnFilesystem(ApiMember apiMember, LocalMember parentLocalMember, CancellationToken ct);

        Task<SyncOperationResult> L2RCreateOperation(LocalMember parentLocalMember, LocalMember localMember, CancellationToken cancellationToken, string localMemberPath);
    }
}
