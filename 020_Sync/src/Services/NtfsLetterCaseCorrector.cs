/*
 * Rewrites an existing local path so every segment below the root uses the letter case stored on
 * disk. It recurses up to the root, then rebuilds the path by joining each corrected parent with
 * the entry name found by the file-system entry finder.
 */
using System;
using Common.Adapter;

namespace Sync.Services
{
    public class NtfsLetterCaseCorrector : INtfsLetterCaseCorrector
    {
        private readonly IDirectory _directory;
        private readonly IFile _file;
        private readonly INtfsFileSystemEntryFinder _ntfsFileSystemEntryFinder;
        private readonly IPath _path;

        public NtfsLetterCaseCorrector(IPath path, IFile file, IDirectory directory,
            INtfsFileSystemEntryFinder ntfsFileSystemEntryFinder)
        {
            _path = path;
            _file = file;
            _directory = directory;
            _ntfsFileSystemEntryFinder = ntfsFileSystemEntryFinder;
        }

        public string CorrectLetterCase(string localPath)
        {
            if (string.IsNullOrWhiteSpace(localPath))
            {
                return string.Empty;
            }

            // Only the outermost call can fail this check, because every parent of an existing
            // entry also exists.
            if (!Exists(localPath))
            {
                throw new ArgumentException($"The file or directory at '{localPath}' must exists in order to correct the letter case of its path!");
            }

            var directoryName = _path.GetDirectoryName(localPath);
            // A root such as 'C:\' has no directory name, is returned unchanged, and ends the
            // recursion.
            if (string.IsNullOrEmpty(directoryName))
            {
                return localPath;
            }
            
            var entryName = _ntfsFileSystemEntryFinder.FindFileSystemEntryName(localPath);

            // Example: 'c:\data\REPORT.txt', with stored names 'Data' and 'Report.txt', becomes
            // 'c:\Data\Report.txt'.
            return _path.Combine(CorrectLetterCase(directoryName), entryName);
        }

        private bool Exists(string localPath) => _file.Exists(localPath) || _directory.Exists(localPath);
    }
}
