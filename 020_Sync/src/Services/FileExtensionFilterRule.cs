using Common.Adapter;
using Core.Services;
using Sync.Synchronization;

namespace Sync.Services
{
    public class FileExtensionFilterRule : ISyncFolderEnumerationFilterRule
    {
        /// <summary>
        /// While downloading a file, a temporary file is created to download to.
        /// This file will have the fileextension specified below during the download process.
        /// 
        /// As long as the tmp file exists, we cannot be sure the download process already finished.
        ///
        /// The download process is therefore handled in a different way, and to ensure
        /// we do not detect them as synchronization-releated file, file monitoring manager must
        /// ignore these.
        ///
        /// tgz for example downloads to file.tgz.tmp, which is then
        /// renamed to file.tgz when the download finished.
        ///
        /// </summary>
        private const string TempFileExtension = ".tmp";

        public bool Apply(IFileSystemEntryAnalysis fileSystemEntryAnalysis)
        {
            // Folders named *.tmp are not excluded by this rule.
            return fileSystemEntryAnalysis.IsFile && HasTempFileExtension(fileSystemEntryAnalysis.FileSystemInfo);
        }

        private static bool HasTempFileExtension(IFileSystemInfo fileSystemInfo)
        {
            var extension = System.IO.Path.GetExtension(fileSystemInfo.FullName);
            // The comparison is ordinal and case-sensitive, so ".TMP" is not treated as a
            // temporary extension.
            return extension != null && extension.Equals(TempFileExtension);
        }
    }
}
