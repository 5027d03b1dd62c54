/*
 * Filter rule that flags any entry whose full path begins with the downloads folder path given at
 * construction; the prefix test is case-sensitive and does not check for a separator.
 */
using Core.Services;
using Sync.Synchronization;

namespace Sync.Services
{
    public class DownloadsFolderPathFilterRule : ISyncFolderEnumerationFilterRule
    {
        private readonly string _downloadsfolderPath;

        public DownloadsFolderPathFilterRule(string downloadsfolderPath)
        {
            _downloadsfolderPath = downloadsfolderPath;
        }

        public bool Apply(IFileSystemEntryAnalysis fileSystemEntryAnalysis)
        {
            return fileSystemEntryAnalysis.FileSystemInfo.FullName.StartsWith(_downloadsfolderPath);
        }
    }
}
