/*
 * Supplies each field of a snapshot entry through a wrapper that runs the read, turns a caught
 * exception into an OperationExecutionError in the result's ValidationErrors and returns the
 * type's default instead. Read covers the general case, while ReadTime also catches the
 * unsupported-platform and out-of-range cases and reports them with errors chosen per time field.
 * An exception that ToError does not map is not caught and reaches the caller. Each getter records
 * its errors on its own, so one result can collect several.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using Common.Adapter;
using Common.Adapter.PathTooLongValidator;
using Common.Enumerations;
using Core.Services;

namespace Sync.Services;

/// <summary>
/// Reads one value of a file system entry each; a failing read records the matching local error in
/// the result and gives a default, so one bad value does not stop the snapshot.
/// </summary>
public class FileSystemEntryValueProvider : IFileSystemEntryValueProvider
{
    private readonly IDirectory _directory;
    private readonly ILuidFactory _luidFactory;
    private readonly IPathTooLongValidator _pathTooLongValidator;

    public FileSystemEntryValueProvider(ILuidFactory luidFactory, IDirectory directory, IPathTooLongValidator pathTooLongValidator)
    {
        _luidFactory = luidFactory;
        _directory = directory;
        _pathTooLongValidator = pathTooLongValidator;
    }

    /// <summary>
    /// A path over Windows' limits (the validator's), or one in a folder over them, records
    /// PathTooLong, as reading it throws there; the path is still given, so the entry is reported
    /// against it and left out with all below it.
    /// </summary>
    public string GetFullName(IFileSystemInfo fileSystemInfo, FileSystemInfoConverterResult serviceResult)
    {
        var fullName = Read(() => fileSystemInfo.FullName, serviceResult);
        // The value of this read is thrown away; it runs only so that a throw from either
        // validator is mapped by ToError and lands in ValidationErrors, while fullName is still
        // returned.
        Read(() =>
        {
            _pathTooLongValidator.ValidatePathLength(fullName);
            _pathTooLongValidator.ValidateDirPathLength(Path.GetDirectoryName(fullName));
            return fullName;
        }, serviceResult);
        return fullName;
    }

    public FileAttributes? GetAttributes(IFileSystemInfo fileSystemInfo, string location, FileSystemInfoConverterResult serviceResult)
    {
        // The nullable type argument makes a failed read give null rather than an empty attribute
        // set, so a caller can tell an unreadable entry from one with no flags.
        return Read<FileAttributes?>(() => fileSystemInfo.Attributes, serviceResult);
    }

    public DateTime GetCreationTime(IFileSystemInfo fileSystemInfo, string location, FileSystemInfoConverterResult serviceResult)
    {
        // A failed read gives default(DateTime), that is DateTime.MinValue, and the error names
        // the creation time.
        return ReadTime(() => fileSystemInfo.CreationTimeUtc, OperationExecutionError.LocalCreationTimePlatformNotSupported,
            OperationExecutionError.LocalCreationTimeOutOfRange, serviceResult);
    }

    public DateTime GetModificationTime(IFileSystemInfo fileSystemInfo, string location, FileSystemInfoConverterResult serviceResult)
    {
        return ReadTime(() => fileSystemInfo.LastWriteTimeUtc, OperationExecutionError.LocalModificationTimePlatformNotSupported,
            OperationExecutionError.LocalModificationTimeOutOfRange, serviceResult);
    }

    public long GetSize(IFileSystemInfo fileSystemInfo, bool isFile, FileSystemInfoConverterResult serviceResult)
    {
        if (!isFile) return 0;
        // A file whose underlying object is not a FileInfo also reports size 0, and no error is
        // recorded for it.
        return Read(() => fileSystemInfo.ToImplementation() is FileInfo fileInfo ? fileInfo.Length : 0, serviceResult);
    }

    public string GetLuid(string path, FileSystemInfoConverterResult serviceResult)
    {
        return Read(() => _luidFactory.GetLuidByPath(path), serviceResult);
    }

    public string GetParentLuid(string path, FileSystemInfoConverterResult serviceResult)
    {
        return Read(() => _luidFactory.GetLuidByPath(Path.GetDirectoryName(path)), serviceResult);
    }

    public bool HasDirs(IFileSystemInfo fileSystemInfo, bool isDirectory, FileSystemInfoConverterResult serviceResult)
    {
        // The && skips the enumeration for non-folders, so they record no error; Any stops at the
        // first subfolder found.
        return isDirectory && Read(() => _directory.EnumerateDirectories(fileSystemInfo.FullName).Any(), serviceResult);
    }

    /// <summary>
    /// These catch clauses must come before the general one: PlatformNotSupportedException derives
    /// from NotSupportedException and ArgumentOutOfRangeException from ArgumentException, so
    /// ToError would otherwise map them to LocalInvalidFileName and LocalArgumentException.
    /// </summary>
    private static DateTime ReadTime(Func<DateTime> read, OperationExecutionError notSupported, OperationExecutionError outOfRange,
        FileSystemInfoConverterResult serviceResult)
    {
        try
        {
            return read();
        }
        catch (PlatformNotSupportedException)
        {
            serviceResult.ValidationErrors.Add(notSupported);
        }
        catch (ArgumentOutOfRangeException)
        {
            serviceResult.ValidationErrors.Add(outOfRange);
        }
        catch (Exception e) when (ToError(e) is { } error)
        {
            serviceResult.ValidationErrors.Add(error);
        }

        return default;
    }

    /// <summary>
    /// The filter is false when ToError returns null, so an unmapped exception is not caught and
    /// propagates.
    /// </summary>
    private static T Read<T>(Func<T> read, FileSystemInfoConverterResult serviceResult)
    {
        try
        {
            return read();
        }
        catch (Exception e) when (ToError(e) is { } error)
        {
            serviceResult.ValidationErrors.Add(error);
            return default;
        }
    }

    /// <summary>
    /// Arm order matters because the first match wins: PathTooLongException, FileNotFoundException
    /// and DirectoryNotFoundException all derive from IOException, so a missing file maps to
    /// LocalFileNotFound and only other IO failures reach LocalIoException.
    /// </summary>
    private static OperationExecutionError? ToError(Exception e) => e switch
    {
        PathTooLongException => OperationExecutionError.PathTooLong,
        FileNotFoundException => OperationExecutionError.LocalFileNotFound,
        DirectoryNotFoundException => OperationExecutionError.LocalDirectoryNotFound,
        SecurityException or UnauthorizedAccessException => OperationExecutionError.LocalSecurityException,
        NotSupportedException => OperationExecutionError.LocalInvalidFileName,
        ArgumentException => OperationExecutionError.LocalArgumentException,
        IOException => OperationExecutionError.LocalIoException,
        _ => null
    };
}
