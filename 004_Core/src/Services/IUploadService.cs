/*
 * Uploads a byte buffer at a position into the item identified by pid. The call can be cancelled,
 * and mtime defaults to 0.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure;

namespace Core.Services
{
    [NoIocRegistrationRequired]
    public interface IUploadService
    {
        Task UploadRange(CancellationToken cancellationToken, string pid, long position, byte[] buffer, long mtime = 0);
    }
}
