/*
 * Asynchronously creates a file for an ApiMember under the parent with the given local id, and
 * supports cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.DB.Models;

namespace Sync.Services
{
    public interface ILocalFileCreator
    {
        Task CreateFile(ApiMember apiMember, long parentLocalId, CancellationToken cancellationToken);
    }
}
