/*
 * Filter rule that flags file system links and, for each one it flags, records a FileSystemLink
 * error against the link's full local path; every other entry passes with no side effect.
 */
using Common.Enumerations;
using Core.Services;
using Sync.SyncEngine;
using Sync.Synchronization;

namespace Sync.Services
{
    public class FileSystemLinkFilterRule : ISyncFolderEnumerationFilterRule
    {
        private readonly ISyncErrorController _syncErrorController;

        public FileSystemLinkFilterRule(ISyncErrorController syncErrorController)
        {
            _syncErrorController = syncErrorController;
        }

        public bool Apply(IFileSystemEntryAnalysis fileSystemEntryAnalysis)
        {
            if (!fileSystemEntryAnalysis.IsFileSystemLink)
            {
                return false;
            }

            // AddByLocalPath runs on every Apply call that meets a link, including later
            // enumerations of the same link.
            _syncErrorController.AddByLocalPath(OperationExecutionError.FileSystemLink,
                fileSystemEntryAnalysis.FileSystemInfo.FullName);
            return true;
        }
    }
}
