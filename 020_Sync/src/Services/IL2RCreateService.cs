/*
 * Asynchronously creates a local member remotely and returns the resulting ApiMember; it takes the
 * parent, the member's path and cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.DB.Models;

namespace Sync.Services;

public interface IL2RCreateService
{
    Task<ApiMember> Create(LocalMember parentLocalMember, LocalMember localMember, CancellationToken cancellationToken, string localMemberPath);
}
