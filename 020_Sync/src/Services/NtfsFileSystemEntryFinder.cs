/*
 * Lists directory entries through the directory and path adapters, turning any exception into an
 * empty result instead of throwing. The name lookup searches a path's parent folder using the
 * path's own file name as the pattern. The returned entry therefore carries the name as the file
 * system stores it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Adapter;

namespace Sync.Services
{
    public class NtfsFileSystemEntryFinder : INtfsFileSystemEntryFinder
    {
        private readonly IDirectory _directory;
        private readonly IPath _path;

        public NtfsFileSystemEntryFinder(IPath path, IDirectory directory)
        {
            _path = path;
            _directory = directory;
        }

        public IEnumerable<string> FindFileSystemEntries(string path)
        {
            try
            {
                return _directory.GetFileSystemEntries(path);
            }
            catch
            {
                // Any failure, such as a missing or inaccessible folder, yields an empty array, so
                // callers cannot tell an error from an empty folder.
                return Array.Empty<string>();
            }
        }

        public IEnumerable<string> FindFileSystemEntries(string path, string searchPattern)
        {
            try
            {
                return _directory.GetFileSystemEntries(path, searchPattern);
            }
            catch
            {
                return Array.Empty<string>();
            }
        }

        public string FindFirstFileSystemEntry(string path)
        {
            // An empty folder or a failed listing gives string.Empty rather than null.
            return FindFileSystemEntries(path).FirstOrDefault() ?? string.Empty;
        }

        public string FindFirstFileSystemEntry(string path, string searchPattern)
        {
            return FindFileSystemEntries(path, searchPattern).FirstOrDefault() ?? string.Empty;
        }

        public string FindFileSystemEntryName(string path)
        {
            try
            {
                var searchPattern = _path.GetFileName(path);
                var containingDirectory = _path.GetDirectoryName(path);

                // For 'C:\Data\report.txt' this searches 'C:\Data' with the pattern 'report.txt'.
                // A match stored as 'Report.TXT' yields 'Report.TXT', and no match yields an empty
                // name.
                var result = FindFirstFileSystemEntry(containingDirectory, searchPattern);

                return _path.GetFileName(result);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
