/*
 * Asynchronously updates a file locally from its matched api, local and cloud member, with
 * cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.DB.Models;
using Sync.Synchronization;

namespace Sync.Services
{
    public interface IRemoteToLocalService
    {
        Task UpdateFileLocally(ApiMember apiMember, LocalMember localMember, CloudMember cloudMember, CancellationToken ct);
    }
}
