/*
 * Decides whether a local path still needs syncing by combining its stored record, the file's
 * last-write time on disk and the pending members-to-sync index; fatal errors are looked up
 * separately through the error controller. The checks run in order: missing record or Pid first,
 * then file timestamp drift, then the index scan.
 */
using Core.Services;
using Sync.Persistence;
using Sync.Synchronization;
using Sync.SyncEngine;

namespace Sync.Services
{
    public class MemberSyncStatusAnalyzer : IMemberSyncStatusAnalyzer
    {
        private readonly IMembersToSyncHandler _membersToSyncHandler;
        private readonly ISafeIoService _safeIoService;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncErrorController _syncErrorController;

        public MemberSyncStatusAnalyzer(IMembersToSyncHandler membersToSyncHandler, ISafeIoService safeIoService,
            ISyncErrorController syncErrorController, ISyncDataStore syncDataStore)
        {
            _membersToSyncHandler = membersToSyncHandler;
            _safeIoService = safeIoService;
            _syncErrorController = syncErrorController;
            _syncDataStore = syncDataStore;
        }

        public bool IsMemberToSync(string fullLocalPath)
        {
            var member = _syncDataStore.GetEntryByPath(fullLocalPath);

            // No stored entry, or an empty Pid, is treated as needing sync without further checks.
            if (member == null || string.IsNullOrEmpty(member.Pid))
            {
                return true;
            }

            if (member.IsFile)
            {
                var fileLastModifiedUtcTime = _safeIoService.GetFileLastModifiedUtcTime(fullLocalPath);

                if (!fileLastModifiedUtcTime.HasValue)
                {
                    return true;
                }

                // Both times are cut to whole seconds before comparing. So 12:00:05.700 on disk
                // and 12:00:05.200 stored count as equal, while 12:00:06 against 12:00:05 means
                // the file needs sync.
                var actual = Truncate(fileLastModifiedUtcTime.Value).Ticks;
                var expected = Truncate(member.ModificationTime).Ticks;

                if (actual != expected)
                {
                    return true;
                }
            }

            // Folders, and files whose time matches, fall through to the index. The index answers
            // true when this path is a pending entry or an ancestor folder of one.
            return _membersToSyncHandler.ContainsByPath(fullLocalPath);
        }

        public bool IsMemberFailed(string fullLocalPath) =>
            _syncErrorController.HasFatalErrorForMemberByFullLocalPath(fullLocalPath);

        private static System.DateTime Truncate(System.DateTime date)
        {
            return new System.DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, date.Kind);
        }
    }
}
