/*
 * Filter rule that flags an entry exactly when its analysis reports it as a system entry.
 */
using Core.Services;
using Sync.Synchronization;

namespace Sync.Services
{
    public class SystemFileFilterRule : ISyncFolderEnumerationFilterRule
    {
        public bool Apply(IFileSystemEntryAnalysis fileSystemEntryAnalysis)
        {
            return fileSystemEntryAnalysis.IsSystem;
        }
    }
}
