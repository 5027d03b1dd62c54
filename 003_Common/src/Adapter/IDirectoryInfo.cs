/*
 * Describes one directory through IFileSystemInfo plus navigation: child directories and files as
 * wrappers, its root and parent, enumeration with a search option, and a long from DirectorySize.
 */
using System.Collections.Generic;
using System.IO;

namespace Common.Adapter
{
    public interface IDirectoryInfo : IFileSystemInfo
    {
        /// <summary>
        /// Original exposes the underlying System.IO.DirectoryInfo for code that needs the
        /// framework type itself.
        /// </summary>
        DirectoryInfo Original { get; }

        IEnumerable<IDirectoryInfo> EnumerateDirectories();

        IEnumerable<IFileInfo> EnumerateFiles();

        IDirectoryInfo Root { get; }

        IDirectoryInfo Parent { get; }

        IDirectoryInfo[] GetDirectories();

        IFileInfo[] GetFiles();

        IEnumerable<IFileSystemInfo> EnumerateFileSystemInfos();

        IEnumerable<IFileSystemInfo> EnumerateFileSystemInfos(string searchPattern, SearchOption searchOption);

        long DirectorySize();
    }
}
