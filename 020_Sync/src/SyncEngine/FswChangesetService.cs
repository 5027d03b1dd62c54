/*
 * Applies file-system change sets to an in-memory IFastChangesetCache of local members, one change
 * kind per public method: modify, remove, rename, move and create. Each Handle* method filters the
 * entries by ModificationType, checks the cancellation token before each entry, hands the entry to
 * a single-entry routine, and attaches the entry's full string to any exception before rethrowing
 * it. The single-entry routines look up the member and its parent in the cache, report hash
 * invalidations to IMemberHashesInvalidator, refresh the modification time of writable members,
 * and write each touched item back with DbAction.Update unless another action is already pending.
 * Name clashes on create and rename go through one conflict resolver, which can reuse an existing
 * member, rename the entry on disk to a safety name, or give up with DbAction.Error. Moves between
 * crypt and plain folders, or into a crypt folder that has no key yet, are not applied here; they
 * ask the sync state machine to run again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AutoMapper;
using Common;
using Common.Adapter;
using Common.DB.Models;
using Common.Enumerations;
using Common.Extensions;
using Common.Logging;
using Core.Models;
using Core.Services;
using Core.Utils;
using Sync.Crypt;
using Sync.Persistence;
using Sync.Services;
using Sync.Synchronization.SyncEngine;
using Sync.SyncTemplates;

namespace Sync.SyncEngine
{
    /// <summary>
    /// Keeps no state between calls apart from its injected services; every change goes to the
    /// cache passed into each call, so callers choose which cache a change set is applied to.
    /// </summary>
    public class FswChangesetService : IChangesetService
    {
        private readonly ICryptRelatedFilesAsDeletedMarker _cryptRelatedFilesAsDeletedMarker;
        private readonly IDatetimeTimestampService _datetimeTimestampService;
        private readonly IDirectory _directory;
        private readonly IDirectoryInfoFactory _directoryInfoFactory;
        private readonly IFastSafetyNameGenerator _fastSafetyNameGenerator;
        private readonly IFileService _fileService;
        private readonly IHashSyncService _hashSyncService;
        private readonly ILogger _logger;
        private readonly IMapper _mapper;
        private readonly IMemberHashesInvalidator _memberHashesInvalidator;
        private readonly ISafeIoService _safeIoService;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncStateMachine _syncStateMachine;
        private readonly ISyncStrategyFactory _syncStrategyFactory;
        private readonly IPreSyncConflictSolver _preSyncConflictSolver;

        /// <summary>
        /// Stores the injected services as they are, without null checks; a missing service only
        /// fails when a method first uses it.
        /// </summary>
        public FswChangesetService(ILogger logger, IFileService fileService, IFastSafetyNameGenerator fastSafetyNameGenerator,
            ISafeIoService safeIoService, IDatetimeTimestampService datetimeTimestampService,
            IHashSyncService hashSyncService, IDirectory directory, IDirectoryInfoFactory directoryInfoFactory,
            ISyncDataStore syncDataStore, ICryptRelatedFilesAsDeletedMarker cryptRelatedFilesAsDeletedMarker,
            ISyncStrategyFactory syncStrategyFactory, IMemberHashesInvalidator memberHashesInvalidator,
            ISyncStateMachine syncStateMachine, IMapper mapper, IPreSyncConflictSolver preSyncConflictSolver)
        {
            _logger = logger;
            _fileService = fileService;
            _fastSafetyNameGenerator = fastSafetyNameGenerator;
            _safeIoService = safeIoService;
            _datetimeTimestampService = datetimeTimestampService;
            _hashSyncService = hashSyncService;
            _directory = directory;
            _directoryInfoFactory = directoryInfoFactory;
            _syncDataStore = syncDataStore;
            _cryptRelatedFilesAsDeletedMarker = cryptRelatedFilesAsDeletedMarker;
            _syncStrategyFactory = syncStrategyFactory;
            _memberHashesInvalidator = memberHashesInvalidator;
            _syncStateMachine = syncStateMachine;
            _mapper = mapper;
            _preSyncConflictSolver = preSyncConflictSolver;
        }

        /// <summary>
        /// Takes entries whose ModificationType contains every Modify bit, so an entry flagged
        /// Modify together with Rename is also picked up by HandleChangesetRename. Cancellation is
        /// checked between entries, so entries already applied stay in the cache when the token
        /// fires.
        /// </summary>
        public void HandleChangesetModify(IEnumerable<ChangeSetEntry> changeSetList, IFastChangesetCache fastChangesetCache, CancellationToken token)
        {
            foreach (var fileSystemEntry in changeSetList.Where(x => (x.ModificationType & ModificationType.Modify) == ModificationType.Modify))
            {
                token.ThrowIfCancellationRequested();
                try
                {
                    HandleSingleModify(fileSystemEntry.FileSystemEntry, fastChangesetCache);
                }
                catch (Exception e)
                {
                    // Tags the exception with the failing entry and rethrows with a bare throw,
                    // which keeps the original stack trace for the caller.
                    e.Data["FileSystemEntry"] = fileSystemEntry.FileSystemEntry.ToFullString();
                    throw;
                }
            }
        }

        /// <summary>
        /// Looks the member up by FileGuid rather than Luid, because the Luid itself may have
        /// changed on disk; the old and new Luid are compared to detect that. The changes are made
        /// to the mapped FileSystemEntry and reach the cache only through UpdateItemById at the
        /// end.
        /// </summary>
        public void HandleSingleModify(FileSystemEntry fileSystemEntryFromFileSystem, IFastChangesetCache fastChangesetCache)
        {
            var localMemberFromCache = fastChangesetCache.FindByFileGuid(fileSystemEntryFromFileSystem.FileGuid);
            var localMember = _mapper.Map<FileSystemEntry>(localMemberFromCache);
            var oldLuid = localMember.Luid;
            var newLuid = fileSystemEntryFromFileSystem.Luid;

            // When a folder's Luid changed, its children still hold the old value in ParentLuid,
            // so later FindByLuid(ParentLuid) lookups in create and move would not find this
            // folder without this update.
            if (localMember.IsFolder && oldLuid != newLuid)
            {
                UpdateParentLuidOfChildren(localMember.Id, newLuid, fastChangesetCache);
            }

            // Reports the modification while the member still carries its stored values; the new
            // Luid, time and size are applied only after this call.
            _memberHashesInvalidator.Modified(localMember);

            // A modified entry exists on disk, so any pending deletion flag is cleared.
            localMember.DeletionPending = false;
            localMember.Luid = newLuid;
            // Read-only members keep their stored modification time and size; only their Luid and
            // deletion flag follow the file system.
            if (localMember.Writable)
            {
                localMember.ModificationTime = fileSystemEntryFromFileSystem.ModificationTime;
                localMember.Size = fileSystemEntryFromFileSystem.Size;
            }

            // Keeps a pending Insert or Delete as it is; only a member with DbAction.None becomes
            // Update.
            SetDbActionToUpdateIfNone(localMember);
            fastChangesetCache.UpdateItemById(localMember);
        }

        /// <summary>
        /// Uses HasFlag, so entries with Remove combined with other bits are included. Sorting by
        /// backslash count handles shallower paths first: for C:\a (one backslash) and C:\a\b.txt
        /// (two), the folder is removed first and marks its children recursively, and an entry
        /// already at DbAction.Delete is skipped at the start of HandleSingleRemove.
        /// </summary>
        public void HandleChangesetRemove(IEnumerable<ChangeSetEntry> changeSetList, IFastChangesetCache fastChangesetCache, CancellationToken token)
        {
            foreach (var changeSetEntry in changeSetList
                .Where(x => x.ModificationType.HasFlag(ModificationType.Remove))
                .OrderBy(x => x.FileSystemEntry.Path.Count(c => c.Equals('\\'))))
            {
                token.ThrowIfCancellationRequested();
                try
                {
                    HandleSingleRemove(changeSetEntry.FileSystemEntry, fastChangesetCache);
                }
                catch (Exception e)
                {
                    e.Data["FileSystemEntry"] = changeSetEntry.FileSystemEntry.ToFullString();
                    throw;
                }

            }
        }

        /// <summary>
        /// The filter stays lazy and is enumerated once inside ProcessEntriesToRename, where
        /// cancellation and error tagging take place.
        /// </summary>
        public void HandleChangesetRename(IEnumerable<ChangeSetEntry> changeSetList, IFastChangesetCache fastChangesetCache, CancellationToken token)
        {
            var entriesToRename = changeSetList.Where(x => (x.ModificationType & ModificationType.Rename) == ModificationType.Rename);
            ProcessEntriesToRename(entriesToRename, token, fastChangesetCache);
        }

        /// <summary>
        /// Finds the member by Id. An entry already at DbAction.Delete returns at once, so its
        /// parent is not invalidated a second time when a parent folder was removed earlier in the
        /// same batch.
        /// </summary>
        public void HandleSingleRemove(FileSystemEntry fileSystemEntry, IFastChangesetCache fastChangesetCache)
        {
            var localMemberFromCache = fastChangesetCache.FindById(fileSystemEntry.Id);
            if (localMemberFromCache.DbAction == DbAction.Delete)
            {
                return;
            }

            // Only a member with a parent has one to update; a root member is marked deleted
            // directly.
            if (localMemberFromCache.ParentId != null)
            {
                // A failure while updating the parent is logged as a warning and swallowed, so the
                // member itself is still marked deleted below.
                try
                {
                    var parent = fastChangesetCache.FindById(localMemberFromCache.ParentId.Value);
                    _memberHashesInvalidator.ChildDeletedFrom(parent);
                    if (parent.Writable)
                    {
                        // The parent's time is read from the folder on disk; if the path is empty
                        // or gone, GetFolderModificationTime falls back to the current time.
                        parent.ModificationTime = GetFolderModificationTime(parent.Path);
                        _memberHashesInvalidator.MtimeChanged(parent);
                    }
                    SetDbActionToUpdateIfNone(parent);
                    fastChangesetCache.UpdateItemById(parent);
                }
                catch (Exception e)
                {
                    _logger.Warn($"Cannot handle single remove for luid {localMemberFromCache.Luid}, id {localMemberFromCache.Id}.", e);
                }
            }

            // Runs after the parent update, and also after a failed one, so the member and its
            // whole subtree are always marked.
            MarkAsDeletedRecursively(localMemberFromCache, fastChangesetCache);
        }

        /// <summary>
        /// Takes entries whose ModificationType contains every Move bit. HandleSingleMove may
        /// rewrite an entry's type to Remove, and that rewrite is visible to any later pass over
        /// the same list.
        /// </summary>
        public void HandleChangesetMove(IEnumerable<ChangeSetEntry> changeSetList, IFastChangesetCache fastChangesetCache, CancellationToken token)
        {
            foreach (var changeSetEntry in changeSetList.Where(x => (x.ModificationType & ModificationType.Move) == ModificationType.Move))
            {
                token.ThrowIfCancellationRequested();
                try
                {
                    HandleSingleMove(changeSetEntry, fastChangesetCache);
                }
                catch (Exception e)
                {
                    e.Data["FileSystemEntry"] = changeSetEntry.FileSystemEntry.ToFullString();
                    throw;
                }
            }
        }

        /// <summary>
        /// Compares with ==, so only entries whose type is exactly Create are handled; an entry
        /// with Create combined with another bit is skipped here.
        /// </summary>
        public void HandleChangesetCreate(IEnumerable<ChangeSetEntry> changeSetList, IFastChangesetCache fastChangesetCache, CancellationToken token)
        {
            foreach (var changeSetEntry in changeSetList.Where(x => x.ModificationType == ModificationType.Create))
            {
                token.ThrowIfCancellationRequested();
                try
                {
                    HandleSingleCreate(changeSetEntry.FileSystemEntry, fastChangesetCache);
                }
                catch (Exception e)
                {
                    e.Data["FileSystemEntry"] = changeSetEntry.FileSystemEntry.ToFullString();
                    throw;
                }
            }
        }

        /// <summary>
        /// The parent is found through the entry's ParentLuid; if it is not cached, the error is
        /// logged and an AggregateException ends the whole change set through the caller's rethrow.
        /// </summary>
        public void HandleSingleCreate(FileSystemEntry fileSystemEntry, IFastChangesetCache fastChangesetCache)
        {
            var localMember =fastChangesetCache.FindByLuid( fileSystemEntry.ParentLuid);
            if (localMember == null)
            {
                _logger.Error("HandleChangesetCreate - Fatal Error: Can't find parent for {0}", fileSystemEntry.Path);
                throw new AggregateException("Can't find parent for new created entry");
            }

            // Both times are passed through GetDatetimeInRangeUtc before use; the raw values are
            // still checked later by CheckDateTimeOutOfRangeAndCorrectFile.
            var modificationTimeFromFileSystem = _datetimeTimestampService.GetDatetimeInRangeUtc(fileSystemEntry.ModificationTime);
            var creationTimeFromFileSystem = _datetimeTimestampService.GetDatetimeInRangeUtc(fileSystemEntry.CreationTime);

            // A writable parent grows by the new entry's size and takes its modification time. The
            // parent is saved by Luid before the name check, which reads parent.Id only.
            _memberHashesInvalidator.ChildCreatedIn(localMember);
            if (localMember.Writable)
            {
                localMember.Size += fileSystemEntry.Size;
                localMember.ModificationTime = modificationTimeFromFileSystem;
            }
            SetDbActionToUpdateIfNone(localMember);
            fastChangesetCache.UpdateItemByLuid(localMember);

            // Conflict resolution can rename the new file or folder on disk, so Name and Path for
            // the new member come from its result rather than from the entry.
            var conflictResult = HandleNameConflict(fileSystemEntry, fileSystemEntry.Name, localMember, fastChangesetCache);
            var luid = fileSystemEntry.Luid;
            // The new member gets a fresh FileGuid and null Chash, Mhash and Nhash. It is crypt
            // when its parent is crypt or its Luid is a known container.
            var newLocalMember = new FileSystemEntry
            {
                ParentId = localMember.Id,
                Luid = luid,
                Name = conflictResult.Name,
                SubscriptionType = SubscriptionType.Checked,
                Readable = fileSystemEntry.Readable,
                Writable = fileSystemEntry.Writable,
                CreationTime = creationTimeFromFileSystem,
                ModificationTime = modificationTimeFromFileSystem,
                IsFolder = fileSystemEntry.IsFolder,
                Size = fileSystemEntry.Size,
                Attributes = fileSystemEntry.Attributes,
                FileGuid = Guid.NewGuid().ToString(),
                Chash = null,
                Mhash = null,
                Nhash = null,
                HasDirs = fileSystemEntry.HasDirs,
                Path = conflictResult.Path,
                DbAction = conflictResult.DbAction,
                IsCrypt = IsCryptMember(fileSystemEntry, localMember)
            };
            // Runs before the insert or update below, so a file whose raw times are out of range
            // is corrected first.
            CheckDateTimeOutOfRangeAndCorrectFile(fileSystemEntry, newLocalMember);

            // Insert adds a new cache item, Update overwrites the existing member found by the
            // conflict check, and Error only logs, so no cache item is created for that entry.
            if (conflictResult.DbAction == DbAction.Insert)
            {
                fastChangesetCache.AddEntry(newLocalMember);
            }
            else if (conflictResult.DbAction == DbAction.Update)
            {
                // When the existing member is read-only, its stored times, access flags, FileGuid
                // and size win over the values read from disk.
                if (!conflictResult.ExistingMember.Writable)
                {
                    newLocalMember.ModificationTime = conflictResult.ExistingMember.ModificationTime;
                    newLocalMember.CreationTime = conflictResult.ExistingMember.CreationTime;
                    newLocalMember.Writable = conflictResult.ExistingMember.Writable;
                    newLocalMember.Readable = conflictResult.ExistingMember.Readable;
                    newLocalMember.FileGuid = conflictResult.ExistingMember.FileGuid;
                    newLocalMember.Size = conflictResult.ExistingMember.Size;
                }
                // Id and Pid always come from the existing member, so UpdateItemById replaces that
                // item instead of creating a second one.
                newLocalMember.Id = conflictResult.ExistingMember.Id;
                newLocalMember.Pid = conflictResult.ExistingMember.Pid;
                fastChangesetCache.UpdateItemById(newLocalMember);
            }
            else
            {
                _logger.Warn("Shouldn't update/insert {0}" , fileSystemEntry.Path);
            }
        }
        /// <summary>
        /// FindSiblingsByParentId(parentId) gives the children of parentId. The result is copied to
        /// a list before the loop writes each child back to the cache.
        /// </summary>
        private void UpdateParentLuidOfChildren(long parentId, string newParentLuid, IFastChangesetCache fastChangesetCache)
        {
            var childrenLocal = fastChangesetCache.FindSiblingsByParentId(parentId).ToList();
            foreach (var localChild in childrenLocal)
            {
                localChild.ParentLuid = newParentLuid;
                SetDbActionToUpdateIfNone(localChild);
                fastChangesetCache.UpdateItemById(localChild);
            }
        }

        /// <summary>
        /// Same pattern as the other Handle methods: cancellation check per entry, and the failing
        /// entry is stored in the exception data before rethrowing.
        /// </summary>
        private void ProcessEntriesToRename(IEnumerable<ChangeSetEntry> entriesToRename, CancellationToken token, IFastChangesetCache fastChangesetCache)
        {
            var fileSystemEntryList = entriesToRename.Select(c => c.FileSystemEntry);
            foreach (var fileSystemEntry in fileSystemEntryList)
            {
                token.ThrowIfCancellationRequested();
                try
                {
                    ProcessEntryToRename(fileSystemEntry, fastChangesetCache);
                }
                catch (Exception e)
                {
                    e.Data["fileSystemEntry"] = fileSystemEntry.ToFullString();
                    throw;
                }
            }
        }

        /// <summary>
        /// The strategy renames the cached member to its new disk name first, so
        /// localEquivalent.Name already holds the new name when the conflict check runs.
        /// </summary>
        private void ProcessEntryToRename(FileSystemEntry fileSystemEntry, IFastChangesetCache fastChangesetCache)
        {
            var localEquivalent = fastChangesetCache.FindByLuid(fileSystemEntry.Luid);

            var strategy = _syncStrategyFactory.GetRenameMoveLocalMemberStrategy(localEquivalent);
            strategy.Rename(localEquivalent, fileSystemEntry.Name, fastChangesetCache);
            
            // A writable member takes the disk time and is reported with MtimeChanged; a read-only
            // member keeps its stored time.
            UpdateAndInvalidateLocalMember(localEquivalent, fileSystemEntry.ModificationTime);

            _memberHashesInvalidator.Renamed(localEquivalent);

            // A renamed child changes its parent folder, so the parent's time is reread from disk,
            // it is invalidated and saved before the clash with siblings is checked.
            if (IsNotRoot(localEquivalent))
            {
                var parent = fastChangesetCache.FindById(localEquivalent.ParentId.Value);
                UpdateAndInvalidateLocalMember(parent, GetFolderModificationTime(parent.Path));
                _memberHashesInvalidator.ChildRenamedOf(parent);
                SetDbActionToUpdateIfNone(parent);
                fastChangesetCache.UpdateItemById(parent);

                // The renamed member is saved inside this overload, except when the conflict
                // result is Error.
                HandleNameConflict(localEquivalent, parent, fileSystemEntry, fastChangesetCache);
            }
            else
            {
                // localEquivalent is root
                SetDbActionToUpdateIfNone(localEquivalent);
                fastChangesetCache.UpdateItemByLuid(localEquivalent);
            }
        }

        /// <summary>
        /// Checks the member's current name against existing siblings under the parent. A safety
        /// name goes through the rename strategy again, while a plain name is only assigned on the
        /// member.
        /// </summary>
        private void HandleNameConflict(FileSystemEntry localMember, LocalMember parent, FileSystemEntry fileSystemEntry, IFastChangesetCache fastChangesetCache)
        {
            var conflictResult = HandleNameConflict(fileSystemEntry, localMember.Name, parent, fastChangesetCache);

            // On Error the member keeps the name from the earlier rename and is not queued for an
            // update here.
            if (conflictResult.DbAction == DbAction.Error)
            {
                _logger.Error("Can't update {0}", fileSystemEntry.Path);
            }
            else
            {
                if (conflictResult.IsRenameToSafetyCopy)
                {
                    var strategy = _syncStrategyFactory.GetRenameMoveLocalMemberStrategy(localMember);
                    strategy.Rename(localMember, conflictResult.Name, fastChangesetCache);
                }
                else
                {
                    localMember.Name = conflictResult.Name;
                }
                SetDbActionToUpdateIfNone(localMember);
                fastChangesetCache.UpdateItemByLuid(localMember);
            }
        }

        /// <summary>
        /// Only delegates to ApplyModificationTimeIfNecessary; the invalidation happens there.
        /// </summary>
        private void UpdateAndInvalidateLocalMember(LocalMember localMember, DateTime newModificationTime)
        {
            ApplyModificationTimeIfNecessary(localMember, newModificationTime);
        }

        /// <summary>
        /// Read-only members keep their stored time and trigger no MtimeChanged invalidation.
        /// </summary>
        private void ApplyModificationTimeIfNecessary(LocalMember localMember, DateTime newModificationTime)
        {
            if (localMember.Writable)
            {
                localMember.ModificationTime = newModificationTime;
                _memberHashesInvalidator.MtimeChanged(localMember);
            }
        }

        /// <summary>
        /// A member without ParentId is treated as the root.
        /// </summary>
        private static bool IsNotRoot(LocalMember localMember)
        {
            return localMember.ParentId != null;
        }

        /// <summary>
        /// The crypt key and overflow files tied to the entry are marked before the entry itself.
        /// Folders then recurse through their children, so the recursion is as deep as the folder
        /// tree.
        /// </summary>
        private void MarkAsDeletedRecursively(FileSystemEntry entry, IFastChangesetCache fastChangesetCache)
        {
            _cryptRelatedFilesAsDeletedMarker.MarkKeyAsDeletedIfNecessary(entry, fastChangesetCache);
            _cryptRelatedFilesAsDeletedMarker.MarkOverflowFileAsDeletedIfNecessary(entry, fastChangesetCache);

            fastChangesetCache.MarkAsDeleted(entry);

            if (entry.IsFolder)
            {
                foreach (var child in fastChangesetCache.FindSiblingsByParentId(entry.Id))
                {
                    MarkAsDeletedRecursively(child, fastChangesetCache);
                }
            }
        }

        /// <summary>
        /// The new parent comes from the entry's ParentLuid; it is not checked for null before the
        /// crypt checks below use it.
        /// </summary>
        private void HandleSingleMove(ChangeSetEntry changeSetEntry, IFastChangesetCache fastChangesetCache)
        {
            var fileSystemEntry = changeSetEntry.FileSystemEntry;
            var newParent = fastChangesetCache.FindByLuid(fileSystemEntry.ParentLuid);

            // A crypt parent without KeyId is not ready yet, so nothing changes and the whole sync
            // is scheduled to run again.
            if (IsMoveIntoNewlyCreatedCryptFolder(newParent))
            {
                _syncStateMachine.RunAgain();
                return;
            }

            // A crossover move is turned into a Remove on the change set entry itself and a rerun
            // is requested; the cache is left untouched here.
            if (IsCrossoverMove(fileSystemEntry, newParent))
            {
                changeSetEntry.ModificationType = ModificationType.Remove;
                _syncStateMachine.RunAgain();
                return;
            }

            // The member still holds its old ParentId because strategy.Move has not run yet, which
            // is what lets the old parent be found and updated first.
            var newCachedLocalMember = fastChangesetCache.FindByLuid(fileSystemEntry.Luid);
            if (newCachedLocalMember.ParentId != null)
            {
                var oldParentLocalMember = fastChangesetCache.FindById(newCachedLocalMember.ParentId.Value);
                // The old parent loses a child. Its time is refreshed only when it is writable,
                // and no MtimeChanged is reported for it here.
                _memberHashesInvalidator.ChildDeletedFrom(oldParentLocalMember);
                if (oldParentLocalMember.Writable)
                {
                    oldParentLocalMember.ModificationTime = GetFolderModificationTime(oldParentLocalMember.Path);
                }
                SetDbActionToUpdateIfNone(oldParentLocalMember);
                fastChangesetCache.UpdateItemById(oldParentLocalMember);
            }

            // The new parent is only saved at the end, after the member has been moved into it.
            _memberHashesInvalidator.ChildCreatedIn(newParent);
            if (newParent.Writable)
            {
                newParent.ModificationTime = GetFolderModificationTime(newParent.Path);
            }

            var strategy = _syncStrategyFactory.GetRenameMoveLocalMemberStrategy(newCachedLocalMember);
            strategy.Move(newCachedLocalMember, newParent, fastChangesetCache);

            // Crypt members are invalidated as renamed; others go through Moved, as the helper's
            // name says, to trigger subscription handling.
            if (newCachedLocalMember.IsCrypt)
            {
                _memberHashesInvalidator.Renamed(newCachedLocalMember);
            }
            else
            {
                SetMhashToNullToTriggerSubscriptionHandling(newCachedLocalMember);
            }
            SetDbActionToUpdateIfNone(newCachedLocalMember);
            fastChangesetCache.UpdateItemByLuid(newCachedLocalMember);
            SetDbActionToUpdateIfNone(newParent);
            fastChangesetCache.UpdateItemByLuid(newParent);
        }

        /// <summary>
        /// Only forwards to IMemberHashesInvalidator.Moved; the Mhash is not set here.
        /// </summary>
        private void SetMhashToNullToTriggerSubscriptionHandling(FileSystemEntry localMember)
        {
            _memberHashesInvalidator.Moved(localMember);
        }

        /// <summary>
        /// A crypt folder without KeyId counts as newly created; a plain folder never does.
        /// </summary>
        private static bool IsMoveIntoNewlyCreatedCryptFolder(FileSystemEntry newParent)
        {
            if (newParent.IsCrypt)
            {
                return newParent.KeyId == null;
            }
            return false;
        }

        /// <summary>
        /// Plain to crypt always counts. Crypt to plain counts only for non-containers: a crypt
        /// file moved into a plain folder is a crossover, but a crypt container moved into a plain
        /// folder is moved normally.
        /// </summary>
        private static bool IsCrossoverMove(FileSystemEntry fileSystemEntry, FileSystemEntry newParent)
        {
            return WasMovedFromPlainToCrypt(fileSystemEntry, newParent) || (!fileSystemEntry.IsContainer() && WasMovedFromCryptToPlain(fileSystemEntry, newParent));
        }

        private static bool WasMovedFromPlainToCrypt(FileSystemEntry fileSystemEntry, FileSystemEntry newParent)
        {
            return !fileSystemEntry.IsCrypt && newParent.IsCrypt;
        }

        private  static bool WasMovedFromCryptToPlain(FileSystemEntry fileSystemEntry, FileSystemEntry newParent)
        {
            return fileSystemEntry.IsCrypt && !newParent.IsCrypt;
        }

        /// <summary>
        /// Starts from an Insert under the entry's own path and name. It changes that only when a
        /// None entry with the same name already exists under parent.Id; otherwise the default
        /// result is returned unchanged.
        /// </summary>
        private HandleNameConflictResult HandleNameConflict(FileSystemEntry fileSystemEntry, string name, LocalMember parent, IFastChangesetCache fastChangesetCache)
        {
            var result = new HandleNameConflictResult
            {
                Name = name,
                DbAction = DbAction.Insert,
                Path = fileSystemEntry.Path
            };

            // The parent path is taken from the entry's disk path, not from parent.Path, and is
            // used both for logging and for renames on disk.
            var parentPath = _directory.GetParent(fileSystemEntry.Path).FullName;

            LocalMember GetExistingNoneLocalMember()
            {
                var existingNoneEntry = fastChangesetCache.FindNoneEntryByNameAndParentId(name, parent.Id);
                return _mapper.Map<FileSystemEntry, LocalMember>(existingNoneEntry);
            }

            var existingLocalMember = GetExistingNoneLocalMember();
            if (existingLocalMember == null)
            {
                return result;
            }

            _logger.Info("Detected name conflict: {0} in {1}", name, parentPath);
            result.ExistingMember = existingLocalMember;

            // A Luid already in the cache means the entry is known, as on the rename path, so the
            // existing member can never be reused with Update there.
            bool isFileSystemEntryAlreadyExisting = HasExistingMetadataByLuid(fileSystemEntry, fastChangesetCache);

            // The existing member is reused only when the entry is new, the member is a folder or
            // its Chash equals the disk file's hash, it is not a folder clashing with a new file,
            // and the name is not a container name. Example: a new file a.txt with different
            // content than the cached a.txt falls through to the safety copy.
            if (!isFileSystemEntryAlreadyExisting
                && (IsFolder(existingLocalMember) || FileHasSameChash(existingLocalMember, fileSystemEntry))
                && !IsConflictBetweenExistingFolderAndNewFile(fileSystemEntry, existingLocalMember)
                && !name.IsContainerName())
            {
                UseUpdateForUpdatingLocalMembers(name, result);
                return result;
            }
            else if (name.IsContainerName())
            {
                _preSyncConflictSolver.RenameNameToConflict(existingLocalMember, ref name);
            }
            else if (!TryToRenameToSafetyCopy(fileSystemEntry, ref name, parent, parentPath, fastChangesetCache))
            {
                _logger.Info("Can't rename!");
                result.DbAction = DbAction.Error;
                return result;
            }

            // Both rename branches end here: the path is rebuilt under the disk parent, and
            // IsRenameToSafetyCopy is set even for the container-name branch.
            result.Path = Path.Combine(parentPath, name);
            _logger.Info("Solved name conflict: {0} -  New Path: {1}", name, result.Path);
            result.Name = name;
            result.DbAction = DbAction.Insert;
            result.IsRenameToSafetyCopy = true;

            return result;
        }

        /// <summary>
        /// True only for an existing folder against an incoming file; a folder arriving over an
        /// existing file is not treated as this case.
        /// </summary>
        private static bool IsConflictBetweenExistingFolderAndNewFile(FileSystemEntry fileSystemEntry, LocalMember existingLocalMember)
        {
            return IsFolder(existingLocalMember) && IsFile(fileSystemEntry);
        }

        private bool HasExistingMetadataByLuid(FileSystemEntry fileSystemEntry, IFastChangesetCache fastChangesetCache)
        {
            return fastChangesetCache.FindByLuid(fileSystemEntry.Luid) != null;
        }

        /// <summary>
        /// The generator picks a free name from the parent's Id, path and cache, then the entry is
        /// moved on disk from its current name. The result of the safe move is returned as it is,
        /// so a failed move makes the caller return Error.
        /// </summary>
        private bool TryToRenameToSafetyCopy(FileSystemEntry fileSystemEntry, ref string name, LocalMember parent, string parentPath, IFastChangesetCache fastChangesetCache)
        {
            bool isRenameSuccessfull;
            if (fileSystemEntry.IsFolder)
            {
                _logger.Info("Conflict in folder name!");
                name = _fastSafetyNameGenerator.GetSafetyFolderName(name, parent.Id, parentPath, fastChangesetCache);
                isRenameSuccessfull = RenameLocalFolder(parentPath, fileSystemEntry.Name, name);
            }
            else
            {
                _logger.Info("Conflict in file name!");
                name = _fastSafetyNameGenerator.GetSafetyFileName(name, parent.Id, parentPath, fastChangesetCache);
                isRenameSuccessfull = RenameLocalFile(parentPath, fileSystemEntry.Name, name);
            }

            return isRenameSuccessfull;
        }

        /// <summary>
        /// Path keeps its original value; only the name and Update action are set.
        /// </summary>
        private void UseUpdateForUpdatingLocalMembers(string name, HandleNameConflictResult result)
        {
            _logger.Info("Conflict solved: Existing member needs update!");
            result.Name = name;
            result.DbAction = DbAction.Update;
        }

        private static bool IsFolder(LocalMember existingLocalMember)
        {
            return existingLocalMember.IsFolder;
        }

        private static bool IsFile(LocalMember existingLocalMember)
        {
            return existingLocalMember.IsFile;
        }

        /// <summary>
        /// Hashes the file on disk at the entry's path; a null hash never matches, even when the
        /// stored Chash is null too.
        /// </summary>
        private bool FileHasSameChash(LocalMember existingLocalMember, FileSystemEntry fileSystemEntry)
        {
            var fileHash = _hashSyncService.GetFileChashString(fileSystemEntry.Path);
            return fileHash != null && existingLocalMember.Chash == fileHash;
        }

        /// <summary>
        /// Crypt status is inherited from the parent or comes from the Luid being a registered
        /// container in the sync data store.
        /// </summary>
        private bool IsCryptMember(FileSystemEntry fileSystemEntry, LocalMember parent)
        {
            return parent.IsCrypt || IsContainer(fileSystemEntry.Luid);
        }

        private bool IsContainer(string luid)
        {
            return _syncDataStore.ContainsContainer(luid);
        }

        /// <summary>
        /// Checks the raw disk times, not the clamped ones. Only files are corrected from the new
        /// member's values; errors are logged and do not stop the create.
        /// </summary>
        private void CheckDateTimeOutOfRangeAndCorrectFile(FileSystemEntry fileSystemEntry, FileSystemEntry localMember)
        {
            if (_datetimeTimestampService.IsDatetimeOutOfRange(fileSystemEntry.ModificationTime)
                || _datetimeTimestampService.IsDatetimeOutOfRange(fileSystemEntry.CreationTime))
            {
                try
                {
                    if (localMember.IsFile)
                    {
                        _fileService.UpdateFileInfos(localMember, fileSystemEntry.Path);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("Can't set ModificationTime/CreationTime for {0}", localMember, ex);
                }
            }
        }

        /// <summary>
        /// Old and new paths share the same parent folder, so this is a rename in place; the bool
        /// from MoveFile is the success flag.
        /// </summary>
        private bool RenameLocalFile(string parentPath, string oldName, string newName)
        {
            var oldPath = Path.Combine(parentPath, oldName);
            var newPath = Path.Combine(parentPath, newName);

            return _safeIoService.MoveFile(oldPath, newPath);
        }

        /// <summary>
        /// Same as RenameLocalFile but for folders, through MoveFolder.
        /// </summary>
        private bool RenameLocalFolder(string parentPath, string oldName, string newName)
        {
            var oldPath = Path.Combine(parentPath, oldName);
            var newPath = Path.Combine(parentPath, newName);

            return _safeIoService.MoveFolder(oldPath, newPath);
        }

        /// <summary>
        /// A missing or empty path falls back to the current time, so callers always get a value;
        /// both cases are truncated and then clamped to the allowed range.
        /// </summary>
        private DateTime GetFolderModificationTime(string path)
        {
            if (string.IsNullOrEmpty(path) || !_directory.Exists(path))
            {
                return _datetimeTimestampService.GetDatetimeInRangeUtc(CleanUtcTime(DateTime.UtcNow));
            }
            var di = _directoryInfoFactory.NewDirectoryInfo(path);
            return _datetimeTimestampService.GetDatetimeInRangeUtc(CleanUtcTime(di.LastWriteTimeUtc));
        }

        /// <summary>
        /// Drops sub-second precision and labels the value as UTC without converting it; for
        /// example 12:30:45.678 becomes 12:30:45. Callers pass UtcNow or LastWriteTimeUtc, so the
        /// label matches the value.
        /// </summary>
        private DateTime CleanUtcTime(DateTime time)
        {
            return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, DateTimeKind.Utc);
        }

        /// <summary>
        /// Only DbAction.None becomes Update; Insert, Delete or any other pending action is left as
        /// it is, so a new item is not downgraded to an update.
        /// </summary>
        private static void SetDbActionToUpdateIfNone(FileSystemEntry entry)
        {
            entry.DbAction = entry.DbAction == DbAction.None ? DbAction.Update : entry.DbAction;
        }
    }
}
