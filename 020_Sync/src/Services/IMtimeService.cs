/*
 * Asynchronously handles the mtime for a matched api, local and cloud member, and is also given
 * the SyncOperationResult.
 */
using System.Threading.Tasks;
using Common.DB.Models;
using Sync.Synchronization;

namespace Sync.Services;

public interface IMtimeService
{
    Task HandleMtime(ApiMember apiMember, LocalMember localMember, CloudMember cloudMember, SyncOperationResult syncOperationResult);
}
