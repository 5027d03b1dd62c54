/*
 * Converts a server path into a local path.
 */
using Common;
using Common.Infrastructure;

namespace Sync.Synchronization.SyncEngine
{
    [NoIocRegistrationRequired]
    public interface IR2LPlainPathMapper
    {
        string ToLocalPath(string serverPath);
    }

}
