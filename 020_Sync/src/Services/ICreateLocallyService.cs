/*
 * Asynchronously creates an ApiMember under a parent LocalMember, with cancellation, and reports a
 * SyncOperationResult.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.DB.Models;
using Sync.Synchronization;

namespace Sync.Services;

public interface ICreateLocallyService
{
    Task<SyncOperationResult> Create(ApiMember apiMember, LocalMember parentLocalMember, CancellationToken ct);
}
