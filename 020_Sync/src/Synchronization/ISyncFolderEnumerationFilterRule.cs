/*
 * A single filter rule, applied to one IFileSystemEntryAnalysis during sync-folder enumeration,
 * that returns a bool.
 */
using Common;
using Common.Infrastructure;
using Core.Services;

namespace Sync.Synchronization
{
    [NoIocRegistrationRequired]
    public interface ISyncFolderEnumerationFilterRule
    {
        bool Apply(IFileSystemEntryAnalysis fileSystemEntryAnalysis);
    }
}
