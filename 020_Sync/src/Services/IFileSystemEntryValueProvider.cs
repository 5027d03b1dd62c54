/*
 * Reads single values of a file system entry, and each getter takes a
 * FileSystemInfoConverterResult as its last argument. Attributes are nullable. Creation and
 * modification times also take a location string. Size and HasDirs take a bool telling whether the
 * entry is a file or a directory. The luid lookups work from a path alone.
 */
using System;
using System.IO;
using Common.Adapter;

namespace Sync.Services;

public interface IFileSystemEntryValueProvider
{
    string GetFullName(IFileSystemInfo fileSystemInfo, FileSystemInfoConverterResult serviceResult);

    FileAttributes? GetAttributes(IFileSystemInfo fileSystemInfo, string location, FileSystemInfoConverterResult serviceResult);

    DateTime GetCreationTime(IFileSystemInfo fileSystemInfo, string location, FileSystemInfoConverterResult serviceResult);

    DateTime GetModificationTime(IFileSystemInfo fileSystemInfo, string location, FileSystemInfoConverterResult serviceResult);

    long GetSize(IFileSystemInfo fileSystemInfo, bool isFile, FileSystemInfoConverterResult serviceResult);

    string GetLuid(string path, FileSystemInfoConverterResult serviceResult);

    string GetParentLuid(string path, FileSystemInfoConverterResult serviceResult);

    bool HasDirs(IFileSystemInfo fileSystemInfo, bool isDirectory, FileSystemInfoConverterResult serviceResult);
}
