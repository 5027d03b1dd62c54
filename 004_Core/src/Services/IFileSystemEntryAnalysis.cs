/*
 * Holds the result of analyzing one file-system entry, as produced by
 * IFileSystemEntryAnalyzer.Analyze. It carries the underlying IFileSystemInfo, annotated as never
 * null. It also carries read-only flags for the entry's kind (file, directory, link) and for
 * hidden, system and temporary status.
 */
using Common.Adapter;
using Common.Infrastructure;
using Core.Properties;

namespace Core.Services
{
    [NoIocRegistrationRequired]
    public interface IFileSystemEntryAnalysis
    {
        /// <summary>
        /// The underlying IFileSystemInfo.
        /// </summary>
        [NotNull]
        IFileSystemInfo FileSystemInfo { get; }

        bool IsFile { get; }
        bool IsDirectory { get; }
        bool IsHidden { get; }
        bool IsSystem { get; }
        bool IsTemporary { get; }
        bool IsFileSystemLink { get; }
    }
}
