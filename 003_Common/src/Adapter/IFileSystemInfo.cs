/*
 * Common view of files and directories: names, existence, attributes and times, with write time
 * and attributes settable; ToImplementation returns the underlying FileSystemInfo.
 */
using System;
using System.IO;
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface IFileSystemInfo
    {
        string FullName { get; }

        string Name { get; }

        bool Exists { get; }

        FileAttributes Attributes { get; set; }

        DateTime CreationTimeUtc { get; }

        DateTime LastWriteTimeUtc { get; set; }

        DateTime LastWriteTime { get; }

        FileSystemInfo ToImplementation();
    }
}
