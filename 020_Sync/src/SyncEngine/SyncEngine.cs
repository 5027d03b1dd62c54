/*
 * Compares a file-system snapshot with sync-database entries by Luid and builds a list of
 * ChangeSetEntry items flagged Create, Modify, Move, Rename, Remove or
 * UnsubscribeMissingBasefolder. The first pass classifies each snapshot entry and rewrites the
 * matching database entry in place to the new time, size, name, path or parent. A second pass
 * turns database entries with no snapshot match into Modify, when local children still exist, or
 * into Unsubscribe or Remove. A ChangeSetEntryFactory is created fresh for each call, and its
 * lists carry Modify and Unsubscribe results into later Remove decisions. The order of these
 * passes matters for that reason. Entries flagged None are dropped, and Move flags on children of
 * a moved or renamed folder are cleared.
 */
using System.Linq;
using Common.DB.Models;
using Common.Extensions;
using Common.Logging;
using Core.Models;
using Sync.InvalidLocalInfrastructureHandling;
using Sync.Synchronization.SyncEngine;
using System;
using System.Collections.Generic;
using System.Threading;
using Common.Adapter;
using Sync.Persistence;

namespace Sync.SyncEngine
{
    public class ChangesetAnalyzer : IChangesetAnalyzer
    {
        private readonly IFastMemberStoreFactory _fastMemberStoreFactory;
        private readonly ILogger _logger;
        private readonly IPath _path;
        private readonly IPresyncInvalidLocalInfrastructureHandling _presyncInvalidLocalInfrastructureHandling;
        private readonly IResyncRequest _resyncRequest;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncStateMachine _syncStateMachine;
        /// <summary>
        /// This field is replaced on every GetChangesetList call, so its lists hold only results
        /// from the current run.
        /// </summary>
        private ChangeSetEntryFactory _changeSetEntryFactory;

        public ChangesetAnalyzer(
            ILogger logger,
            IFastMemberStoreFactory fastMemberStoreFactory,
            ISyncStateMachine syncStateMachine,
            ISyncDataStore syncDataStore,
            IPresyncInvalidLocalInfrastructureHandling presyncInvalidLocalInfrastructureHandling,
            IResyncRequest resyncRequest,
            IPath path)
        {
            _logger = logger;
            _fastMemberStoreFactory = fastMemberStoreFactory;
            _syncStateMachine = syncStateMachine;
            _syncDataStore = syncDataStore;
            _presyncInvalidLocalInfrastructureHandling = presyncInvalidLocalInfrastructureHandling;
            _resyncRequest = resyncRequest;
            _path = path;
        }

        public List<ChangeSetEntry> GetChangesetList(
            IEnumerable<FileSystemEntry> fileSystemSnapshot,
            Dictionary<string, FileSystemEntry> syncDbRepresentation,
            CancellationToken token)
        {
            _logger.Info("Create changeset list started");
            _changeSetEntryFactory = new ChangeSetEntryFactory();
            var changeSetEntries = GetChangesetListInternal(fileSystemSnapshot, syncDbRepresentation, token);
            _logger.Info("Create changeset list ended");
            return changeSetEntries;
        }

        private List<ChangeSetEntry> GetChangesetListInternal(
            IEnumerable<FileSystemEntry> fileSystemSnapshot,
            Dictionary<string, FileSystemEntry> syncDbEntries,
            CancellationToken token)
        {
            var fileSystemEntries = GetFileSystemEntries(fileSystemSnapshot);

            var syncDbEntriesFast = _fastMemberStoreFactory.Create(syncDbEntries);
            var changesetList = GetChangeSetEntries(token, fileSystemEntries, syncDbEntriesFast);

            // This step needs the whole list, because a child's Move flag depends on its parent's
            // entry.
            return GetChangesetListWithoutChildrenRenameMove(changesetList);
        }

        private List<ChangeSetEntry> GetChangeSetEntries(
            CancellationToken token,
            IReadOnlyList<FileSystemEntry> fileSystemEntries,
            IFastMemberStore<string, FileSystemEntry> syncDbEntries)
        {
            // Dictionary.Add throws on a duplicate Luid in the snapshot, and the catch below
            // annotates that exception.
            var changeSetEntries = GetChangeSetEntryForModifyMoveOrRename(token, syncDbEntries, fileSystemEntries);

            // This pass must follow the first one, because it skips every Luid that already has an
            // entry.
            AddModifyChangeSetsForSyncDbEntriesWithoutFileSystemEntryButModifiedChildren(
                token,
                fileSystemEntries,
                syncDbEntries,
                changeSetEntries);
            // This pass runs last, so the factory's Remove can see parents recorded by the Modify
            // results from the earlier passes.
            AddRemoveChangeSetsForRemainingSyncDbEntries(syncDbEntries, changeSetEntries);

            // None comes from unchanged matches and from children of unsubscribed roots. ToList
            // takes a copy, because removing keys from a dictionary while enumerating it throws.
            foreach (var noneEntry in changeSetEntries.Where(e => e.Value.ModificationType == ModificationType.None).ToList())
            {
                changeSetEntries.Remove(noneEntry.Key);
            }

            return changeSetEntries.Values.ToList();
        }

        private Dictionary<string, ChangeSetEntry> GetChangeSetEntryForModifyMoveOrRename(
            CancellationToken token,
            IFastMemberStore<string, FileSystemEntry> syncDbEntries,
            IEnumerable<FileSystemEntry> fileSystemEntries)
        {
            var changeSetEntries = new Dictionary<string, ChangeSetEntry>();
            foreach (var fileSystemEntry in fileSystemEntries)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    changeSetEntries.Add(fileSystemEntry.Luid, CreateChangeSetEntryForModifyMoveOrRename(syncDbEntries, fileSystemEntry));
                }
                catch (Exception e)
                {
                    // The entry is attached to the exception data, and the bare throw rethrows it
                    // with its original stack trace.
                    e.Data["fileSystemEntry"] = fileSystemEntry.ToFullString();
                    throw;
                }
            }

            return changeSetEntries;
        }

        private ChangeSetEntry CreateChangeSetEntryForModifyMoveOrRename(
            IFastMemberStore<string, FileSystemEntry> syncDbEntries,
            FileSystemEntry fileSystemEntry)
        {
            // A Luid that is not in the sync database is new and becomes Create.
            var localEntry = syncDbEntries.Find(fileSystemEntry.Luid);
            if (localEntry == null)
            {
                return _changeSetEntryFactory.Create(fileSystemEntry);
            }

            // The flags combine, so a file that was edited and renamed yields Modify|Rename.
            var modificationType = ModificationType.None;
            modificationType |= CheckModify(fileSystemEntry, localEntry);
            modificationType |= CheckMoveOrRename(fileSystemEntry, localEntry);

            localEntry.HasDirs = fileSystemEntry.HasDirs;

            // The result wraps the database entry, which the Check methods have already updated,
            // rather than the snapshot entry.
            return _changeSetEntryFactory.Custom(localEntry, modificationType);
        }

        private void AddModifyChangeSetsForSyncDbEntriesWithoutFileSystemEntryButModifiedChildren(
            CancellationToken token,
            IEnumerable<FileSystemEntry> fileSystemEntries,
            IFastMemberStore<string, FileSystemEntry> syncDbEntries,
            Dictionary<string, ChangeSetEntry> changeSetList)
        {
            // Only database entries with no snapshot match, and whose Pid resolves to a local
            // record, are considered here.
            foreach (var entry in syncDbEntries.GetAll().Where(entry => !changeSetList.ContainsKey(entry.Luid))
                .Where(entry => _syncDataStore.FindLocalByPid(entry.Pid) != null))
            {
                
                token.ThrowIfCancellationRequested();
                // A child still present in the snapshot keeps the parent as Modify instead of
                // Remove. Modify also records the parent's ParentLuid, so that parent's own Remove
                // later turns into Modify too.
                if (_syncDataStore.GetLocalChildrenById(entry.Id).Any(child => ExistsLocally(child, fileSystemEntries))) {
                    _logger.Info($"cannot remove {entry.Name} Luid {entry.Luid}, since there are modified children. Request further run.");
                    changeSetList.Add(entry.Luid, _changeSetEntryFactory.Modify(entry));
                    EnsureSecondSyncRunForDeleteAction();
                }
            }
        }

        private static bool ExistsLocally(IReadonlyLocalMember child, IEnumerable<FileSystemEntry> fileSystemEntries)
        {
            return fileSystemEntries.Any(entry => entry.Luid == child.Luid);
        }

        /// <summary>
        /// RunAgain is skipped when a resync is already requested.
        /// </summary>
        private void EnsureSecondSyncRunForDeleteAction()
        {
            if (!_resyncRequest.IsRequested)
            {
                _syncStateMachine.RunAgain();
            }
        }

        private void AddRemoveChangeSetsForRemainingSyncDbEntries(
            IFastMemberStore<string, FileSystemEntry> syncDbEntries,
            Dictionary<string, ChangeSetEntry> changeSetList)
        {
            var missingBasefolderLuids = GetMissingBasefolderLuids();

            // Every database entry still unmatched after both passes lands here. Missing base
            // folders become Unsubscribe, and the rest go through the factory's Remove, which may
            // downgrade the result to Modify or None.
            foreach (var entry in syncDbEntries.GetAll().Where(entry => !changeSetList.ContainsKey(entry.Luid)))
            {
                if (missingBasefolderLuids.Contains(entry.Luid))
                {
                    changeSetList.Add(entry.Luid, _changeSetEntryFactory.Unsubscribe(entry));
                }
                else
                {
                    changeSetList.Add(entry.Luid, _changeSetEntryFactory.Remove(entry));
                }
            }
        }

        private List<string> GetMissingBasefolderLuids()
        {
            return _presyncInvalidLocalInfrastructureHandling.GetMissingButExpectedMember().Select(m => m.Luid).ToList();
        }

        private static IReadOnlyList<FileSystemEntry> GetFileSystemEntries(IEnumerable<FileSystemEntry> fileSnapshot)
        {
            // Entries without a ParentLuid are left out. Sorting by path descending puts "C:\a\b"
            // before "C:\a".
            return fileSnapshot.Where(f => f.ParentLuid != null).OrderByDescending(f => f.Path).ToList();
        }

        public List<ChangeSetEntry> GetChangesetListWithoutChildrenRenameMove(List<ChangeSetEntry> changeSetList)
        {
            // For example, folder A moves to "C:\y\A" and child "C:\y\A\f.txt" has
            // GetDirectoryName equal to "C:\y\A", so the child loses Move. A child that had only
            // Move becomes None and is removed on the next line.
            RemoveMoveFlagFromElements(GetElementsWithFalseMoveFlagWhereParentMoved(changeSetList, _path));

            changeSetList.RemoveAll(x => x.ModificationType == ModificationType.None);

            return changeSetList.ToList();
        }

        private static IEnumerable<ChangeSetEntry> GetElementsWithFalseMoveFlagWhereParentMoved(
            IReadOnlyCollection<ChangeSetEntry> changeSetList,
            IPath path)
        {
            // For each entry flagged Move, this scans the whole list for a folder entry with the
            // parent's Id that is flagged Move or Rename and whose path equals the entry's
            // directory.
            return changeSetList
                .Where(csEntry => (csEntry.ModificationType & ModificationType.Move) == ModificationType.Move)
                .Where(csEntry => changeSetList
                    .Where(x => x.FileSystemEntry.IsFolder)
                    .Where(x => x.FileSystemEntry.Id == csEntry.FileSystemEntry.ParentId)
                    .Where(
                        x => (x.ModificationType & ModificationType.Move) == ModificationType.Move ||
                             (x.ModificationType & ModificationType.Rename) == ModificationType.Rename)
                    .Any(x => path.GetDirectoryName(csEntry.FileSystemEntry.Path) == x.FileSystemEntry.Path));
        }

        private static void RemoveMoveFlagFromElements(IEnumerable<ChangeSetEntry> elementsWithParentMoved)
        {
            foreach (var entry in elementsWithParentMoved)
            {
                // Clearing the bit keeps the other flags, so Move|Modify becomes Modify.
                entry.ModificationType = entry.ModificationType & ~ModificationType.Move;
            }
        }

        /// <summary>
        /// Folders never report Modify.
        /// </summary>
        private static ModificationType CheckModify(FileSystemEntry fileEntry, FileSystemEntry localEntry)
        {
            if (localEntry.IsFolder)
            {
                return ModificationType.None;
            }

            // The database time is cut to whole seconds and treated as UTC. The snapshot time is
            // converted to local if it is UTC, then cut to seconds. For example, 10:00:00.7Z and
            // 10:00:00.2Z compare equal when the sizes match.
            var localModificationTime = new DateTime(
                localEntry.ModificationTime.Year,
                localEntry.ModificationTime.Month,
                localEntry.ModificationTime.Day,
                localEntry.ModificationTime.Hour,
                localEntry.ModificationTime.Minute,
                localEntry.ModificationTime.Second,
                DateTimeKind.Utc);

            var remoteModificationTime = fileEntry.ModificationTime.Kind == DateTimeKind.Utc ? fileEntry.ModificationTime.ToLocalTime() : fileEntry.ModificationTime;

            var remoteTimeCleared = new DateTime(
                remoteModificationTime.Year,
                remoteModificationTime.Month,
                remoteModificationTime.Day,
                remoteModificationTime.Hour,
                remoteModificationTime.Minute,
                remoteModificationTime.Second,
                DateTimeKind.Local);

            if (localModificationTime.ToLocalTime() == remoteTimeCleared && fileEntry.Size == localEntry.Size)
            {
                return ModificationType.None;
            }

            // A read-only entry is reported as Modify, but its stored time and size are left
            // unchanged.
            if (!localEntry.Writable)
            {
                return ModificationType.Modify;
            }

            localEntry.ModificationTime = fileEntry.ModificationTime;
            localEntry.Size = fileEntry.Size;
            return ModificationType.Modify;
        }

        private static ModificationType CheckMoveOrRename(FileSystemEntry fileEntry, FileSystemEntry localEntry)
        {
            // CheckMove is evaluated before CheckRename. GetParentFolderPath strips
            // localEntry.Name, which must still be the old name at that point, while CheckMove
            // overwrites localEntry.Path.
            return string.Equals(fileEntry.Path, localEntry.Path) ? ModificationType.None : CheckMove(fileEntry, localEntry) | CheckRename(fileEntry, localEntry);
        }

        private static ModificationType CheckRename(FileSystemEntry fileEntry, FileSystemEntry localEntry)
        {
            if (fileEntry.Name == localEntry.Name)
            {
                return ModificationType.None;
            }

            // Path is also set here, so a rename with no move still updates the stored path.
            localEntry.Name = fileEntry.Name;
            localEntry.Path = fileEntry.Path;

            return ModificationType.Rename;
        }

        private static ModificationType CheckMove(FileSystemEntry fileEntry, FileSystemEntry localEntry)
        {
            return GetParentFolderPath(fileEntry) == GetParentFolderPath(localEntry) ? ModificationType.None : SetMoveValues(fileEntry, localEntry);
        }

        private static ModificationType SetMoveValues(FileSystemEntry fileEntry, FileSystemEntry localEntry)
        {
            localEntry.Path = fileEntry.Path;
            localEntry.ParentLuid = fileEntry.ParentLuid;

            // The modification time is copied only for writable entries, as in CheckModify.
            if (localEntry.Writable)
            {
                localEntry.ModificationTime = fileEntry.ModificationTime;
            }

            return ModificationType.Move;
        }

        /// <summary>
        /// Path must end with Name. For example, "C:\a\b.txt" with name "b.txt" gives "C:\a\".
        /// Trailing backslashes are trimmed first, so a folder path "C:\a\d\" with name "d" also
        /// gives "C:\a\".
        /// </summary>
        private static string GetParentFolderPath(FileSystemEntry entry)
        {
            var trimmedPath = entry.Path.TrimEnd('\\');

            var nameLength = entry.Name.Length;
            return trimmedPath.Remove(trimmedPath.Length - nameLength, nameLength);
        }
    }

    /// <summary>
    /// This factory holds per-run state, so Remove results depend on the Modify and Unsubscribe
    /// calls made before them in the same run.
    /// </summary>
    public class ChangeSetEntryFactory
    {
        /// <summary>
        /// This holds the Luids of unsubscribed base folders and of folders found beneath them.
        /// </summary>
        private readonly IList<string> _luidsFromMemberWithUnsubscribedRoot = new List<string>();
        /// <summary>
        /// This holds the ParentLuid of every entry given exactly Modify.
        /// </summary>
        private readonly IList<string> _parentLuidsFromModifiedMembers = new List<string>();

        public ChangeSetEntry Custom(FileSystemEntry fileSystemEntry, ModificationType modificationType)
        {
            // This is an exact equality test, so a combined flag such as Modify|Rename records no
            // parent.
            if (modificationType == ModificationType.Modify)
            {
                _parentLuidsFromModifiedMembers.Add(fileSystemEntry.ParentLuid);
            }
            if (modificationType == ModificationType.Remove)
            {
                return Remove(fileSystemEntry);
            }
            return new ChangeSetEntry(fileSystemEntry, modificationType);
        }

        public ChangeSetEntry Create(FileSystemEntry fileSystemEntry)
        {
            return new ChangeSetEntry(fileSystemEntry, ModificationType.Create);
        }

        public ChangeSetEntry Modify(FileSystemEntry fileSystemEntry)
        {
            _parentLuidsFromModifiedMembers.Add(fileSystemEntry.ParentLuid);
            return new ChangeSetEntry(fileSystemEntry, ModificationType.Modify);
        }

        public ChangeSetEntry Unsubscribe(FileSystemEntry fileSystemEntry)
        {
            _luidsFromMemberWithUnsubscribedRoot.Add(fileSystemEntry.Luid);

            return new ChangeSetEntry(fileSystemEntry, ModificationType.UnsubscribeMissingBasefolder);
        }

        public ChangeSetEntry Remove(FileSystemEntry fileSystemEntry)
        {
            // A folder named as the parent of a modified entry is reported as Modify, not Remove.
            if (_parentLuidsFromModifiedMembers.Contains(fileSystemEntry.Luid))
            {
                return new ChangeSetEntry(fileSystemEntry, ModificationType.Modify);
            }
            // Only entries whose parent is in the unsubscribed list avoid Remove.
            if (!_luidsFromMemberWithUnsubscribedRoot.Contains(fileSystemEntry.ParentLuid))
            {
                return new ChangeSetEntry(fileSystemEntry, ModificationType.Remove);
            }

            // A folder adds its own Luid, so its descendants handled later in the same iteration
            // also become None. The caller drops all None entries.
            if (fileSystemEntry.IsFolder)
            {
                _luidsFromMemberWithUnsubscribedRoot.Add(fileSystemEntry.Luid);
            }

            return new ChangeSetEntry(fileSystemEntry, ModificationType.None);
        }
    }
}
