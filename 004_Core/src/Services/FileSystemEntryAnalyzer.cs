/*
 * Classifies a file system entry from its attribute flags and returns the flags in a new
 * FileSystemEntryAnalysis. Link detection also uses a Win32 file information query. All attribute
 * checks read the entry's Attributes value; only the hard-link check goes back to the disk,
 * through the injected API.
 */
using System.IO;
using Common.Adapter;

namespace Core.Services
{
    public class FileSystemEntryAnalyzer : IFileSystemEntryAnalyzer
    {
        private readonly IWin32FileApi _win32FileApi;

        public FileSystemEntryAnalyzer(IWin32FileApi win32FileApi)
        {
            _win32FileApi = win32FileApi;
        }

        public IFileSystemEntryAnalysis Analyze(IFileSystemInfo fileSystemInfo)
        {
            bool isFile = IsFile(fileSystemInfo);
            bool isDirectory = IsDirectory(fileSystemInfo);
            bool isHidden = IsHidden(fileSystemInfo);
            bool isSystem = IsSystem(fileSystemInfo);
            bool isTemporary = IsTemporary(fileSystemInfo);
            // The || short-circuits, so the Win32 query runs only for entries that are not reparse
            // points.
            bool isFileSystemLink = IsReparsePoint(fileSystemInfo) || IsHardLink(fileSystemInfo);

            var result = new FileSystemEntryAnalysis(fileSystemInfo)
            {
                IsFile = isFile,
                IsDirectory = isDirectory,
                IsHidden = isHidden,
                IsSystem = isSystem,
                IsTemporary = isTemporary,
                IsFileSystemLink = isFileSystemLink
            };
            return result;
        }

        private static bool IsTemporary(IFileSystemInfo fileSystemInfo)
        {
            return fileSystemInfo.Attributes.HasFlag(FileAttributes.Temporary);
        }
        private static bool IsSystem(IFileSystemInfo fileSystemInfo)
        {
            return fileSystemInfo.Attributes.HasFlag(FileAttributes.System);
        }
        private static bool IsReparsePoint(IFileSystemInfo fileSystemInfo)
        {
            return fileSystemInfo.Attributes.HasFlag(FileAttributes.ReparsePoint);
        }
        private static bool IsHidden(IFileSystemInfo fileSystemInfo)
        {
            return fileSystemInfo.Attributes.HasFlag(FileAttributes.Hidden);
        }
        private static bool IsDirectory(IFileSystemInfo fileSystemInfo)
        {
            return fileSystemInfo.Attributes.HasFlag(FileAttributes.Directory);
        }
        /// <summary>
        /// This is the negation of the directory flag, so exactly one of IsFile and IsDirectory is
        /// true for every entry.
        /// </summary>
        private static bool IsFile(IFileSystemInfo fileSystemInfo)
        {
            return !fileSystemInfo.Attributes.HasFlag(FileAttributes.Directory);
        }

        /// <summary>
        /// An entry counts as a hard link when its file has more than one link, for example
        /// NumberOfLinks 2. Any exception from the query yields false instead of propagating.
        /// </summary>
        private bool IsHardLink(IFileSystemInfo fileSystemInfo)
        {
            // numberOfLinks > 1 => hardlink
            try
            {
                return _win32FileApi.GetFileInformationByPath(fileSystemInfo.FullName).NumberOfLinks > 1;
            }
            catch
            {
                return false;
            }
        }
    }
}
