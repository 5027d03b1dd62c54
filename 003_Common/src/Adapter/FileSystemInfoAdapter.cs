/*
 * Base for the file and directory wrappers. It holds the wrapped FileSystemInfo and the length
 * validator, exposes the common properties, and turns raw FileInfo or DirectoryInfo results back
 * into adapters that carry the same validator. On non-Windows hosts, attribute reads and writes go
 * to WindowsHost.FileAttributes.
 */
using Common.Adapter.PathTooLongValidator;

namespace Common.Adapter;

public abstract class FileSystemInfoAdapter : IFileSystemInfo
{
    protected readonly FileSystemInfo FileSystemInfo;

    /// <summary>
    /// Passed to every adapter created from this one, so checks continue through the whole tree.
    /// </summary>
    internal readonly IPathTooLongValidator PathTooLongValidator;

    protected FileSystemInfoAdapter(FileSystemInfo fileSystemInfo, IPathTooLongValidator pathTooLongValidator)
    {
        FileSystemInfo = fileSystemInfo;
        this.PathTooLongValidator = pathTooLongValidator;
    }

    public string FullName => FileSystemInfo.FullName;

    public string Name => FileSystemInfo.Name;

    /// <summary>
    /// FileSystemInfo caches its state on first access, so Exists and the times can be stale.
    /// </summary>
    public bool Exists => FileSystemInfo.Exists;

    public FileAttributes Attributes
    {
        get => OperatingSystem.IsWindows() ? FileSystemInfo.Attributes : WindowsHost.FileAttributes.Get(FileSystemInfo);
        set { if (OperatingSystem.IsWindows()) FileSystemInfo.Attributes = value; else WindowsHost.FileAttributes.Set(FileSystemInfo, value); }
    }

    public DateTime CreationTimeUtc => FileSystemInfo.CreationTimeUtc;

    public DateTime LastWriteTimeUtc
    {
        get => FileSystemInfo.LastWriteTimeUtc;
        // Setting the value writes the new time to disk immediately.
        set => FileSystemInfo.LastWriteTimeUtc = value;
    }

    public DateTime LastWriteTime => FileSystemInfo.LastWriteTime;

    public FileSystemInfo ToImplementation()
    {
        return FileSystemInfo;
    }

    internal IFileInfo? ToInterface(FileInfo? file)
    {
        if (file != null)
        {
            return new FileInfoAdapter(file, PathTooLongValidator);
        }
        return null;
    }

    internal IDirectoryInfo? ToInterface(DirectoryInfo? directoryInfo)
    {
        if (directoryInfo != null)
        {
            return new DirectoryInfoAdapter(directoryInfo, PathTooLongValidator);
        }
        return null;
    }

    /// <summary>
    /// Chooses the adapter by runtime type; null, or any other subclass, yields null.
    /// </summary>
    internal IFileSystemInfo? ToInterface(FileSystemInfo? info)
    {
        switch (info)
        {
            case FileInfo file:
                return new FileInfoAdapter(file, PathTooLongValidator);

            case DirectoryInfo directoryInfo:
                return new DirectoryInfoAdapter(directoryInfo, PathTooLongValidator);
        }
        return null;
    }
}
