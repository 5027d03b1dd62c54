/*
 * Declares a single check of whether a given path is excluded by a certain-path rule.
 */
using NLog;
using Sync.Synchronization.Crypt;
using Common;
using Common.Infrastructure;

namespace Sync.Synchronization
{
    [NoIocRegistrationRequired]
    public interface IExclusionBlacklist
    {
        bool IsExcludedByCertainPath(string path);

    }
}
