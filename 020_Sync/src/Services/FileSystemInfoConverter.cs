using System.IO;
using Common.Adapter;
using Core.Models;

namespace Sync.Services;

/// <summary>
/// Builds the snapshot entry of a file or folder on disk. The entry always carries its path, so an
/// entry with validation errors can still be reported against it.
/// </summary>
public class FileSystemInfoConverter : IFileSystemInfoConverter
{
    private readonly IFileSystemEntryValueProvider _valueProvider;

    public FileSystemInfoConverter(IFileSystemEntryValueProvider valueProvider)
    {
        _valueProvider = valueProvider;
    }

    public FileSystemInfoConverterResult ToFileSystemEntry(IFileSystemInfo fileSystemInfo)
    {
        var result = new FileSystemInfoConverterResult();
        var path = _valueProvider.GetFullName(fileSystemInfo, result);
        var attributes = _valueProvider.GetAttributes(fileSystemInfo, path, result);
        var isDirectory = attributes?.HasFlag(FileAttributes.Directory) ?? false;

        result.Result = new FileSystemEntry
        {
            Path = path,
            Name = fileSystemInfo.Name,
            Attributes = attributes ?? default,
            IsFolder = isDirectory,
            CreationTime = _valueProvider.GetCreationTime(fileSystemInfo, path, result),
            ModificationTime = _valueProvider.GetModificationTime(fileSystemInfo, path, result),
            Size = _valueProvider.GetSize(fileSystemInfo, !isDirectory, result),
            Luid = _valueProvider.GetLuid(path, result),
            ParentLuid = _valueProvider.GetParentLuid(path, result),
            HasDirs = _valueProvider.HasDirs(fileSystemInfo, isDirectory, result),
            Readable = true,
            Writable = true
        };
        return result;
    }
}
