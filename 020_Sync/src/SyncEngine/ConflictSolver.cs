/*
 * Resolves conflicts between a local member and its cloud counterpart. Merge hands metadata
 * merging to a strategy picked from the ApiMember. RenameToConflict moves the local item to a
 * time-stamped conflict name, renames its record through an update strategy and flags the cloud
 * member for a local-to-remote rename. RenameAndTriggerL2RCreation does the same move but deletes
 * the metadata instead, so the item is created again remotely. ReplaceLuidOnConflictingLocalMember
 * finds the synced and unsynced siblings of the same name and passes both to the data store.
 */
using System.Linq;
using System.Threading.Tasks;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using Sync.Persistence;
using Sync.Services;
using Sync.Synchronization.SyncEngine;
using Sync.SyncTemplates;

namespace Sync.SyncEngine
{
    public class ConflictSolver : BaseConflictSolver, IConflictSolver
    {
        private readonly ISyncStrategyFactory _syncStrategyFactory;

        public ConflictSolver(
            ILocalPathService localPathService,
            IFile file,
            IDirectory directory,
            IDateTimeFactory dateTimeFactory,
            ISyncStrategyFactory syncStrategyFactory,
            ILogger logger,
            ISyncDataStore syncDataStore,
            IPath path
        )
            : base(file, directory, dateTimeFactory, logger, localPathService, syncDataStore, path) =>
            _syncStrategyFactory = syncStrategyFactory;

        /// <summary>
        /// The strategy's task is returned without being awaited, so any exception from the merge
        /// surfaces at the caller's await.
        /// </summary>
        public Task Merge(LocalMember conflictingLocalMember, CloudMember conflictingCloudMember, ApiMember apiMember)
        {
            Logger.Info($"Merge {conflictingLocalMember.Name}. Id: {conflictingLocalMember.Id}, Pid: {conflictingLocalMember.Pid}");
            var metadataStrategy = _syncStrategyFactory.GetSyncMetadataStrategy(apiMember);
            return metadataStrategy.MergeMetadata(conflictingLocalMember, conflictingCloudMember, apiMember);
        }

        public void ReplaceLuidOnConflictingLocalMember(LocalMember localMember)
        {
            // Must not happen but we ensure this to avoid NullReferenceExceptions
            if (localMember.ParentId.HasValue == false)
            {
                Logger.Warn($"Conflict with root detected: {localMember.Name} {localMember.Luid}.");
                return;
            }

            // Only siblings with exactly the member's name are kept. A sibling without a Pid
            // counts as never synced, and one with a Pid counts as synced. If several match either
            // case, the first one found is used.
            var parentsChildren = SyncDataStore.GetLocalChildrenById(localMember.ParentId.Value).Where(m => m.Name == localMember.Name).ToArray();
            var notSyncedMember = (LocalMember?)parentsChildren.FirstOrDefault(lm => lm.Pid == null);
            var syncedMember = (LocalMember?)parentsChildren.FirstOrDefault(lm => lm.Pid != null);

            // Both records are required. The message shows for each whether it was missing (true
            // means not found).
            if (syncedMember == null || notSyncedMember == null)
            {
                throw new ConflictSolvingException(
                    $"Cannot find {nameof(syncedMember)}: {syncedMember == null}" + $"Cannot find {nameof(notSyncedMember)}: {notSyncedMember == null}"
                );
            }

            SyncDataStore.ReplaceLuidOnConflictingLocalMember(syncedMember, notSyncedMember);
        }

        public void RenameToConflict(LocalMember localMember)
        {
            Logger.Info($"Rename {localMember.Name} to conflict, Id: {localMember.Id}, Pid: {localMember.Pid}");
            var conflictName = GetConflictingName(localMember.Name);
            var localPath = LocalPathService.GetLocalPath(localMember);

            // The file system move comes first. If it throws ConflictSolvingException, the record
            // is not renamed and no pending flag is set.
            RenameOnFileSystem(localPath, localMember.IsFolder, conflictName, out var renamedPath);

            RenameLocalMember(localMember, conflictName, renamedPath);
            // Flags the cloud member so the new conflict name is pushed to the cloud. This step
            // does nothing when the member has no Pid or no cloud record.
            SetL2RRenamePending(localMember);
        }

        public void RenameAndTriggerL2RCreation(LocalMember localMember)
        {
            Logger.Info($"Rename {localMember.Name} to conflict and trigger L2RCreate, Id: {localMember.Id}, Pid: {localMember.Pid}");
            var conflictName = GetConflictingName(localMember.Name);
            var localPath = LocalPathService.GetLocalPath(localMember);

            RenameOnFileSystem(localPath, localMember.IsFolder, conflictName, out var renamedPath);
            // The metadata is removed after the move so the item looks new and is created
            // remotely. Unlike RenameToConflict, no L2R rename flag is set.
            DeleteMetadataToTriggerL2RCreation(localMember, renamedPath);
        }

        private void RenameLocalMember(LocalMember localMember, string conflictName, string renamedPath)
        {
            // The strategy is picked with the renamed path, which is the item's location after the
            // move.
            _syncStrategyFactory.GetUpdateLocalMemberStrategy(localMember, renamedPath).Rename(localMember, conflictName);
        }

        private void DeleteMetadataToTriggerL2RCreation(LocalMember localMember, string renamedPath)
        {
            _syncStrategyFactory.GetUpdateLocalMemberStrategy(localMember, renamedPath).DeleteMetadataToTriggerL2RCreation(localMember);
        }
    }
}
