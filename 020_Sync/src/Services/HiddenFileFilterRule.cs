/*
 * Filter rule that flags an entry exactly when its analysis reports it as hidden.
 */
using Core.Services;
using Sync.Synchronization;

namespace Sync.Services
{
    public class HiddenFileFilterRule : ISyncFolderEnumerationFilterRule
    {
        public bool Apply(IFileSystemEntryAnalysis fileSystemEntryAnalysis)
        {
            return fileSystemEntryAnalysis.IsHidden;
        }
    }
}
