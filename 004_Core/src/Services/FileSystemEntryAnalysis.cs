/*
 * Holds the result of classifying one file system entry. It carries the analysed entry plus flags
 * for file, directory, hidden, system, temporary and link status, which whoever creates it fills
 * in.
 */
using System.IO;
using Common.Adapter;

namespace Core.Services
{
    public class FileSystemEntryAnalysis : IFileSystemEntryAnalysis
    {
        public FileSystemEntryAnalysis(IFileSystemInfo fileSystemInfo)
        {
            FileSystemInfo = fileSystemInfo;
        }

        public IFileSystemInfo FileSystemInfo { get; }
        public bool IsFile { get; set; }
        public bool IsDirectory { get; set; }
        public bool IsHidden { get; set; }
        public bool IsSystem { get; set; }
        public bool IsTemporary { get; set; }
        public bool IsFileSystemLink { get; set; }
    }
}
