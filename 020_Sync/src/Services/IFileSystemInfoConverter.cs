/*
 * Converts one IFileSystemInfo into a FileSystemInfoConverterResult.
 */
using Common.Adapter;

namespace Sync.Services;

// ReSharper disable once InconsistentNaming
public interface IFileSystemInfoConverter
{
    FileSystemInfoConverterResult ToFileSystemEntry(IFileSystemInfo fileSystemInfo);
}
