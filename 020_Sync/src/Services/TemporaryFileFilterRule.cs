/*
 * Filter rule that flags an entry exactly when its analysis reports it as temporary.
 */
using Core.Services;
using Sync.Synchronization;

namespace Sync.Services
{
    public class TemporaryFileFilterRule : ISyncFolderEnumerationFilterRule
    {
        public bool Apply(IFileSystemEntryAnalysis fileSystemEntryAnalysis)
        {
            return fileSystemEntryAnalysis.IsTemporary;
        }
    }
}
