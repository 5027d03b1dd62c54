/*
 * Parameterless path check: each implementation must already hold its path.
 */
using Common.Infrastructure;

namespace Sync.Synchronization.Crypt
{
    [NoIocRegistrationRequired]
    public interface IValidPathStrategy
    {
        bool PathIsValid();
    }
}
