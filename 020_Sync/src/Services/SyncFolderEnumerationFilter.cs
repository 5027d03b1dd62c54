/*
 * Decides whether a file system entry passes sync-folder enumeration. Each entry is analyzed once,
 * and the result is checked against the configured rules. The entry passes when no rule flags it.
 * FilterWithWhitelist lets whitelisted names pass before any analysis happens. IO, security and
 * unsupported-path exceptions raised while filtering are rethrown as the matching local exception
 * types, with the original exception attached. Create builds an instance with the standard rule
 * set.
 */
using System;
using System.IO;
using System.Linq;
using Common.Adapter;
using Common.Exceptions;
using Common.Infrastructure;
using Core.Services;
using Core.Sync;
using Sync.SyncEngine;
using Sync.Synchronization;

namespace Sync.Services
{
    /// <summary>
    /// File system entries are the combination of files and directories.
    /// An entry can either be a file, a directory or a symbolic link.
    /// </summary>
    [NoIocRegistrationRequired]
    public class SyncFolderEnumerationFilter : ISyncFolderEnumerationFilter, IFileSystemEnumerationFilter
    {
        private readonly ISyncFolderEnumerationFilterConfig _syncFolderEnumerationFilterConfig;
        private readonly IFileSystemEntryAnalyzer _fileSystemEntryAnalyzer;
        private readonly IFilterWhitelist _filterWhitelist; 

        public SyncFolderEnumerationFilter(IFileSystemEntryAnalyzer fileSystemEntryAnalyzer,
            ISyncFolderEnumerationFilterConfig syncFolderEnumerationFilterConfig,
            IFilterWhitelist filterWhitelist)
        {
            _fileSystemEntryAnalyzer = fileSystemEntryAnalyzer;
            _syncFolderEnumerationFilterConfig = syncFolderEnumerationFilterConfig;
            _filterWhitelist = filterWhitelist;
        }

        public bool FilterWithWhitelist(IFileSystemInfo fileSystemInfo)
        {
            // The whitelist is checked by entry name before Filter runs. Example: a hidden
            // desktop.ini passes under DesktopIniWhitelist, and no rule, including the link rule
            // with its error side effect, is evaluated for it.
            return _filterWhitelist.Contains(fileSystemInfo.Name) || Filter(fileSystemInfo);
        }

        public bool Filter(IFileSystemInfo fileSystemInfo)
        {
            try
            {
                var fileSystemEntryAnalysis = _fileSystemEntryAnalyzer.Analyze(fileSystemInfo);

                // Any stops at the first rule that returns true, so rules later in the configured
                // order are not run for that entry. A true result means that no rule flagged the
                // entry.
                return !_syncFolderEnumerationFilterConfig.Rules.Any(fileSystemEnumerationFilterRule =>
                    fileSystemEnumerationFilterRule.Apply(fileSystemEntryAnalysis));
            }
            catch (PathTooLongException pathTooLongException)
            {
                // Exceptions from Analyze or from any rule are mapped by type. Each mapped
                // exception carries the entry's implementation object and the original exception;
                // other exception types propagate unchanged.
                throw new LocalPathTooLongException(fileSystemInfo.ToImplementation(), pathTooLongException);
            }
            catch (System.Security.SecurityException securityException)
            {
                throw new LocalSecurityException(fileSystemInfo.ToImplementation(), securityException);
            }
            catch (NotSupportedException notSupportedException)
            {
                throw new LocalInvalidFileNameException(fileSystemInfo.ToImplementation(), notSupportedException);
            }
        }

        public static SyncFolderEnumerationFilter Create(string downloadsFolderPath,
            ISyncErrorController syncErrorController, IFileSystemEntryAnalyzer fileSystemEntryAnalyzer,
            IFilterWhitelist filterWhitelist)
        {
            // The config is built fresh for each instance from the downloads path and the error
            // controller, which together are all the rules need.
            var syncFolderEnumerationFilterConfig =
                new SyncFolderEnumerationFilterConfig(downloadsFolderPath, syncErrorController);

            return new SyncFolderEnumerationFilter(fileSystemEntryAnalyzer, syncFolderEnumerationFilterConfig, filterWhitelist);
        }
    }
}
