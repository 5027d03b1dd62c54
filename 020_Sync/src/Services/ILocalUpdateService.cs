/*
 * Handles changed folders synchronously and can be cancelled through the token.
 */
using System.Threading;

namespace Sync.Services
{
    public interface ILocalUpdateService
    {
        void HandleChangedFolders(CancellationToken ct);
    }
}
