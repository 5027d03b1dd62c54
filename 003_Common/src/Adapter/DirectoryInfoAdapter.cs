/*
 * Presents a DirectoryInfo through IDirectoryInfo and wraps each child directory, file or entry it
 * returns in a new adapter that shares this instance's length validator. The Enumerate methods
 * stay lazy and wrap items as the caller iterates, while the Get methods build arrays at once.
 * DirectorySize walks the whole tree by itself.
 */
using Common.Adapter.PathTooLongValidator;
using Common.Extensions;

namespace Common.Adapter;

// This wraps the SytemDirectoryInfo class
// It holds a SystemDirectoryInfo for the current object
// Most methods delegate the call to the embedded instance
[System.Diagnostics.DebuggerDisplay("Name = '{Name}', Path = '{FullName}'")]
public class DirectoryInfoAdapter : FileSystemInfoAdapter, IDirectoryInfo
{
    /// <summary>
    /// The cast holds because the only constructor passes a DirectoryInfo to the base.
    /// </summary>
    private DirectoryInfo DirectoryInfo => (DirectoryInfo)base.FileSystemInfo;

    public DirectoryInfoAdapter(DirectoryInfo directoryInfo, IPathTooLongValidator pathTooLongValidator) : base(directoryInfo, pathTooLongValidator)
    {
    }

    public DirectoryInfo Original => DirectoryInfo;

    public IEnumerable<IDirectoryInfo> EnumerateDirectories()
    {
        return DirectoryInfo.EnumerateDirectories().Select(ToInterface);
    }

    public IEnumerable<IFileInfo> EnumerateFiles()
    {
        return DirectoryInfo.EnumerateFiles().Select(ToInterface);
    }

    public IDirectoryInfo Root => new DirectoryInfoAdapter(DirectoryInfo.Root, PathTooLongValidator);

    public IDirectoryInfo Parent => ToInterface(DirectoryInfo.Parent);

    public IDirectoryInfo[] GetDirectories()
    {
        return DirectoryInfo.GetDirectories().Select(ToInterface).ToArray();
    }

    public IFileInfo[] GetFiles()
    {
        return DirectoryInfo.GetFiles().Select(ToInterface).ToArray();
    }

    public IEnumerable<IFileSystemInfo> EnumerateFileSystemInfos()
    {
        return DirectoryInfo.EnumerateFileSystemInfos().Select(ToInterface);
    }

    public IEnumerable<IFileSystemInfo> EnumerateFileSystemInfos(string searchPattern, SearchOption searchOption)
    {
        return DirectoryInfo.EnumerateFileSystemInfos(searchPattern, searchOption).Select(ToInterface);
    }

    public long DirectorySize()
    {
        // Sums file lengths in this folder and all folders below it breadth-first, using a queue
        // rather than recursion. For example, a root holding files of 10 and 20 bytes plus one
        // subfolder holding a 5-byte file yields 35.
        var dirs = new Queue<DirectoryInfo>();
        dirs.Enqueue(DirectoryInfo);
        long size = 0;
        while (dirs.Count > 0)
        {
            var currentDir = dirs.Dequeue();
            var files = currentDir.GetFiles();
            size += files.Sum(fi => fi.Length);
            dirs.EnqueueRange(currentDir.GetDirectories());
        }
        return size;
    }
}
