/*
 * Supplies the rule list the enumeration filter checks: six rules in a set order. The downloads
 * path and the error controller given here are passed to the two rules that use them.
 */
using System.Collections.Generic;
using Common.Infrastructure;
using Sync.SyncEngine;
using Sync.Synchronization;

namespace Sync.Services
{
    [NoIocRegistrationRequired]
    public class SyncFolderEnumerationFilterConfig : ISyncFolderEnumerationFilterConfig
    {
        private readonly string _downloadsFolderPath;
        private readonly ISyncErrorController _syncErrorController;

        public SyncFolderEnumerationFilterConfig(string downloadsFolderPath, ISyncErrorController syncErrorController)
        {
            _downloadsFolderPath = downloadsFolderPath;
            _syncErrorController = syncErrorController;
        }

        /// <summary>
        /// Each read of Rules builds a new list with new rule objects. The order affects callers
        /// that stop at the first match. The link rule comes last, so a link that is also hidden,
        /// system or temporary is flagged earlier and never records its link error.
        /// </summary>
        public IReadOnlyList<ISyncFolderEnumerationFilterRule> Rules => new List<ISyncFolderEnumerationFilterRule>
        {
            new HiddenFileFilterRule(),
            new SystemFileFilterRule(),
            new TemporaryFileFilterRule(),
            new FileExtensionFilterRule(),
            new DownloadsFolderPathFilterRule(_downloadsFolderPath),
            new FileSystemLinkFilterRule(_syncErrorController)
        };
    }
}
