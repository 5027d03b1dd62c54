/*
 * Presents one main sync data store and any number of multifolder stores, keyed by luid, behind
 * the single ISyncDataStore interface. Most members forward to whichever store is current.
 * ReloadMemberGraph, LoadSds and LoadMain switch the current store. CreateMain must run first,
 * since it sets both the main and the current store. Create only registers multifolder stores, so
 * Initialize must follow, while AddMultifolderSds creates, initializes and fills a store at once.
 * Several lookups check the main store and then each multifolder store, and a few maintenance
 * calls reach every store rather than only the current one.
 */
using Autofac;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Logging;
using Core.DB;
using Core.Models;
using Core.Sync;
using MultifolderFeature.Common.Model;
using MultifolderFeature.Sync.Exception;
using Sync.Persistence;
using Sync.Persistence.DataTransferObjects;
using Sync.Persistence.SDSManagement;
using Sync.SyncEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MultifolderFeature.Sync.Persistence
{
    /// <summary>
    /// Implements both interfaces, so callers holding an ISyncDataStore work on whichever store was
    /// last selected without knowing the container exists.
    /// </summary>
    public class SyncDataStoreContainer : ISyncDataStore, ISyncDataStoreContainer
    {
        /// <summary>
        /// The store that forwarded calls act on. It is null until CreateMain runs, and is later
        /// reassigned by ReloadMemberGraph, LoadSds and LoadMain.
        /// </summary>
        private ISyncDataStore _currentSds;
        private readonly IMultifolderSyncDataStoreUtilityFactory _syncDataStoreUtilityFactory;
        private readonly ISyncDbLockerService _syncDbLockerService;
        private readonly ILogger _logger;
        private readonly IGlobalSyncRunInformationReadOnly _globalSyncRunInformation;
        /// <summary>
        /// Keyed by multifolder luid with the default string comparer, so lookups are
        /// case-sensitive; Dictionary.Add throws ArgumentException for a luid that is already
        /// present.
        /// </summary>
        private readonly Dictionary<string, ISyncDataStore> _multifolderStores = new Dictionary<string, ISyncDataStore>();
        /// <summary>
        /// Assigned only in CreateMain; every member that touches the main store depends on that
        /// call having happened.
        /// </summary>
        private ISyncDataStore _mainStore;
        private readonly IMultifolderPathItemFactory _multifolderPathItemFactory;
        private readonly ISyncFolder _syncFolder;

        /// <summary>
        /// Only stores the dependencies; no store exists until CreateMain and Create or
        /// AddMultifolderSds are called.
        /// </summary>
        public SyncDataStoreContainer(ISyncDbLockerService syncDbLockerService, IMultifolderSyncDataStoreUtilityFactory syncDataStoreUtilityFactory, ILogger logger, IMultifolderPathItemFactory multifolderPathItemFactory, ISyncFolder syncFolder, IGlobalSyncRunInformationReadOnly globalSyncRunInformation)
        {
            _syncDbLockerService = syncDbLockerService;
            _syncDataStoreUtilityFactory = syncDataStoreUtilityFactory;
            _logger = logger;
            _globalSyncRunInformation = globalSyncRunInformation;
            _syncFolder = syncFolder;
            _multifolderPathItemFactory = multifolderPathItemFactory;
        }

        /// <summary>
        /// Initializes the main store first, then each registered multifolder store in dictionary
        /// order. Stores registered through Create are not initialized until this runs.
        /// </summary>
        public void Initialize()
        {
            _mainStore.Initialize();

            foreach (var multifolderStore in _multifolderStores.Values)
            {
                multifolderStore.Initialize();
            }
        }

        /// <summary>
        /// Comes from the current store, not from the _syncFolder passed to the constructor, so the
        /// result follows the last store switch.
        /// </summary>
        public ISyncFolder SyncFolder => _currentSds.SyncFolder;

        public void ReloadMemberGraph(SyncRunRootData rootData)
        {
            // Chooses the store before reloading. For example, Luid "A" with IsMultifolder true
            // and "A" registered selects that store. IsMultifolder true with a null or unknown
            // Luid throws and leaves the current store unchanged. Any root data with IsMultifolder
            // false selects the main store, whatever its Luid.
            switch (rootData)
            {
                // If the root data is for multifolder, we need to retrieve the correct datastore by luid.
                case { Luid: not  null, IsMultifolder: true }
                    when _multifolderStores.TryGetValue(rootData.Luid, out var store):
                    _currentSds = store;
                    break;
                case { IsMultifolder: true }:
                    throw new InvalidOperationException("Multifolder root data without Multifolder Store initialized");
                default:
                    _currentSds = _mainStore;
                    break;
            }

            // Reloads only the store just selected; the other stores keep their member graphs as
            // they were.
            _currentSds.ReloadMemberGraph(rootData);
        }

        /// <summary>
        /// Like the other plain pass-through members in this class, this acts only on the current
        /// store, so the caller must select the right store first.
        /// </summary>
        public void UninitializeMemberGraph()
        {
            _currentSds.UninitializeMemberGraph();
        }

        public bool IsInitialized()
        {
            return _currentSds.IsInitialized();
        }

        /// <summary>
        /// Both get and set go to the current store, so a value set before a store switch is not
        /// seen after it.
        /// </summary>
        public string CurrentApiSyncRootPath
        {
            get => _currentSds.CurrentApiSyncRootPath;
            set => _currentSds.CurrentApiSyncRootPath = value;
        }

        public IReadonlyLocalMember GetLocalRoot()
        {
            return _currentSds.GetLocalRoot();
        }

        public CloudMember GetCloudRoot()
        {
            return _currentSds.GetCloudRoot();
        }

        public IEnumerable<IReadonlyLocalMember> GetLocalMembersToSync()
        {
            return _currentSds.GetLocalMembersToSync();
        }

        public bool ContainsByLocalId(long localMemberId)
        {
            return _currentSds.ContainsByLocalId(localMemberId);
        }

        public bool ContainsContainer(string luid)
        {
            return _currentSds.ContainsContainer(luid);
        }

        /// <summary>
        /// Searches several stores only while no sync run is active.
        /// </summary>
        public LocalMember? FindLocalById(long localMemberId)
        {
            // During a run, only the current store is searched.
            if (_globalSyncRunInformation.IsRunning)
            {
                return _currentSds.FindLocalById(localMemberId);
            }

            // Outside a run, the main store is checked first, then each multifolder store in
            // dictionary order. Select is lazy, so the search stops at the first store that
            // returns a member.
            return _mainStore.FindLocalById(localMemberId) ??
                   _multifolderStores.Values.Select(store => store.FindLocalById(localMemberId))
                       .Where(localMember => localMember != null).FirstOrDefault();
        }

        public LocalMember? FindLocalByLuid(string luid)
        {
            return _currentSds.FindLocalByLuid(luid);
        }

        /// <summary>
        /// Ignores the current store and always starts with the main store. If no store knows the
        /// luid, the result is an empty LocalMemberWithRootPath whose LocalMember is null.
        /// </summary>
        public LocalMemberWithRootPath FindLocalMemberWithRootInfo(string? luid)
        {
            var result = _mainStore.FindLocalMemberWithRootInfo(luid);

            if (result.LocalMember is not null)
            {
                return result;
            }

            // The FirstOrDefault overload that takes a default value returns an empty instance
            // instead of null when no multifolder store matches.
            var resultFromOtherStore = _multifolderStores.Values.Select(store => store.FindLocalMemberWithRootInfo(luid))
                .Where(info => info.LocalMember is not null)
                .FirstOrDefault(new LocalMemberWithRootPath());

            if (resultFromOtherStore.LocalMember is not null)
            {
                return resultFromOtherStore;
            }

            return new LocalMemberWithRootPath();
        }


        public LocalMember? FindLocalByPid(string pid)
        {
            return _currentSds.FindLocalByPid(pid);
        }

        public CloudMember? FindCloudById(long id)
        {
            return _currentSds.FindCloudById(id);
        }

        public CloudMember? FindCloudByPid(string pid)
        {
            return _currentSds.FindCloudByPid(pid);
        }

        /// <summary>
        /// UpdateAll and Update are overloaded for local and cloud members; every overload writes
        /// to the current store only.
        /// </summary>
        public void UpdateAll(List<LocalMember> localMembers)
        {
            _currentSds.UpdateAll(localMembers);
        }

        public void UpdateAll(List<CloudMember> cloudMembers)
        {
            _currentSds.UpdateAll(cloudMembers);
        }

        public void Update(LocalMember localMember)
        {
            _currentSds.Update(localMember);
        }

        public void Update(CloudMember cloudMember)
        {
            _currentSds.Update(cloudMember);
        }

        public void Update(LocalMember localMember, LocalMember @key, LocalMember overflow)
        {
            _currentSds.Update(localMember, key, overflow);
        }

        public void DeleteAllLocalAndCloudMembers()
        {
            _currentSds.DeleteAllLocalAndCloudMembers();
        }

        public void DeleteChildrenRecursively(LocalMember localFolder)
        {
            _currentSds.DeleteChildrenRecursively(localFolder);
        }

        public void DeleteCloudMemberChildrenRecursively(LocalMember localFolder)
        {
            _currentSds.DeleteCloudMemberChildrenRecursively(localFolder);
        }

        public List<IReadonlyLocalMember> GetUnreadableAndUnwritableLocalNodes()
        {
            return _currentSds.GetUnreadableAndUnwritableLocalNodes();
        }

        public List<LocalMember> GetModifiedTreeBranches()
        {
            return _currentSds.GetModifiedTreeBranches();
        }

        public List<IReadonlyLocalMember> GetLocalChildrenById(long id)
        {
            return _currentSds.GetLocalChildrenById(id);
        }

        public void DeleteCryptFileLocalAndCloud(IReadonlyLocalMember localMember)
        {
            _currentSds.DeleteCryptFileLocalAndCloud(localMember);
        }

        public IReadonlyLocalMember? GetParentOf(IReadonlyLocalMember localMember)
        {
            return _currentSds.GetParentOf(localMember);
        }

        public void ResetAllLuids()
        {
            _currentSds.ResetAllLuids();
        }

        public void UpdateLuidsFromIds(Dictionary<long, string> idToNewLuid)
        {
            _currentSds.UpdateLuidsFromIds(idToNewLuid);
        }

        public List<IReadonlyLocalMember> GetByParentIdAndCaseInsensitiveName(long parentId, string localName)
        {
            return _currentSds.GetByParentIdAndCaseInsensitiveName(parentId, localName);
        }

        public IReadonlyLocalMember? GetByParentIdAndName(long parentId, string localName)
        {
            return _currentSds.GetByParentIdAndName(parentId, localName);
        }

        public IList<IReadonlyLocalMember> GetCollectionByParentIdAndName(long parentId, string localName)
        {
            return _currentSds.GetCollectionByParentIdAndName(parentId, localName);
        }

        public IReadonlyLocalMember? GetByParentAndName(IReadonlyLocalMember parent, string localName)
        {
            return _currentSds.GetByParentAndName(parent, localName);
        }

        public List<IReadonlyLocalMember> GetFilesWithoutPid()
        {
            return _currentSds.GetFilesWithoutPid();
        }


        public void DeleteLocalByIdsAndCloudByPids(List<long> localIds, List<string?> cloudPids)
        {
            _currentSds.DeleteLocalByIdsAndCloudByPids(localIds, cloudPids);
        }

        public void R2LDeleteCryptFile(LocalMember localMember)
        {
            _currentSds.R2LDeleteCryptFile(localMember);
        }

        public void R2LDeletePlainFile(LocalMember localMember)
        {
            _currentSds.R2LDeletePlainFile(localMember);
        }

        public void L2RCreatePlainElement(LocalMember localMember, CloudMember? cloudMember)
        {
            _currentSds.L2RCreatePlainElement(localMember, cloudMember);
        }

        public void L2RCreateCryptFile(LocalMember localMember, CloudMember? cloudMember,
            KeyFileMetadata keyMetadata,
            OverflowFileMetadata? overflowMetadata)
        {
            _currentSds.L2RCreateCryptFile(localMember, cloudMember, keyMetadata, overflowMetadata);
        }

        public void L2RCreateCryptContainer(LocalMember localMember, CloudMember? cloudMember,
            KeyFileMetadata keyMetadata)
        {
            _currentSds.L2RCreateCryptContainer(localMember, cloudMember, keyMetadata);
        }

        public void L2RCreateCryptFolder(LocalMember localMember, CloudMember? cloudMember,
            KeyFileMetadata keyMetadata,
            OverflowFileMetadata? overflowMetadata)
        {
            _currentSds.L2RCreateCryptFolder(localMember, cloudMember, keyMetadata, overflowMetadata);
        }

        public void R2LUpdateCryptMemberAfterPidRebuild(LocalMember localMember, CloudMember cloudMember,
            KeyFileMetadata keyMetadata,
            OverflowFileMetadata? overflowMetadata)
        {
            _currentSds.R2LUpdateCryptMemberAfterPidRebuild(localMember, cloudMember, keyMetadata, overflowMetadata);
        }

        public void R2LUpdatePlainMemberAfterPidRebuild(LocalMember localMember, CloudMember cloudMember)
        {
            _currentSds.R2LUpdatePlainMemberAfterPidRebuild(localMember, cloudMember);
        }

        public void CleanupCryptMetadata(long? keyId, long? overflowId)
        {
            _currentSds.CleanupCryptMetadata(keyId, overflowId);
        }

        /// <summary>
        /// Unlike most members, this goes to every store: the main store first, then each
        /// multifolder store.
        /// </summary>
        public void DeleteAllCryptMemberAndInvalidateParentChashes()
        {
            _mainStore.DeleteAllCryptMemberAndInvalidateParentChashes();

            foreach (var multifolderStore in _multifolderStores.Values)
            {
                multifolderStore.DeleteAllCryptMemberAndInvalidateParentChashes();
            }
        }

        public void PrepareForPidRebuild(string newApiRootPid, bool isMultifolder, string? newParentPid,
            List<string> pidsToNotDelete)
        {
            _currentSds.PrepareForPidRebuild(newApiRootPid, isMultifolder, newParentPid, pidsToNotDelete);
        }

        public void DeletePlainLocalAndCloud(LocalMember localMember)
        {
            _currentSds.DeletePlainLocalAndCloud(localMember);
        }

        public void R2LRenameMovePlainFile(MetadataForR2LMove metadataForR2LMove)
        {
            _currentSds.R2LRenameMovePlainFile(metadataForR2LMove);
        }

        public void R2LRenameMovePlainFolder(MetadataForR2LMove metadataForR2LMove)
        {
            _currentSds.R2LRenameMovePlainFolder(metadataForR2LMove);
        }

        public void R2LCreatePlainFile(MetadataForR2LCreate metadataForR2LCreate)
        {
            _currentSds.R2LCreatePlainFile(metadataForR2LCreate);
        }

        public void R2LCreatePlainFolder(MetadataForR2LCreate metadataForR2LCreate)
        {
            _currentSds.R2LCreatePlainFolder(metadataForR2LCreate);
        }

        public void L2RRenameMoveCryptFile(MetadataForUpdateCryptMember metadataForUpdateCrypt)
        {
            _currentSds.L2RRenameMoveCryptFile(metadataForUpdateCrypt);
        }

        public void L2RRenameMoveCryptFolder(MetadataForUpdateCryptMember metadataForUpdateCrypt)
        {
            _currentSds.L2RRenameMoveCryptFolder(metadataForUpdateCrypt);
        }

        public void L2RRenameMoveCryptContainer(MetadataForUpdateCryptMember metadataForUpdateCrypt)
        {
            _currentSds.L2RRenameMoveCryptContainer(metadataForUpdateCrypt);
        }

        public void MergePlainFileMetadata(MetadataForMerge metadata)
        {
            _currentSds.MergePlainFileMetadata(metadata);
        }

        public void MergePlainFolderMetadata(MetadataForMerge metadata)
        {
            _currentSds.MergePlainFolderMetadata(metadata);
        }

        public void PersistPlainMetadata(MetadataForUpdatePlainMember metadataForUpdate)
        {
            _currentSds.PersistPlainMetadata(metadataForUpdate);
        }

        public void PersistCryptMetadata(MetadataForUpdateCryptMember metadataForUpdate)
        {
            _currentSds.PersistCryptMetadata(metadataForUpdate);
        }

        public void RenameCryptContainerToConflict(long containerId, string newRandomContainerName, string newPlainName,
            byte[] newKeyFileBytes)
        {
            _currentSds.RenameCryptContainerToConflict(containerId, newRandomContainerName, newPlainName,
                newKeyFileBytes);
        }

        public void RenameCryptFileOrFolderToConflict(MetadataForRenameCryptMemberToConflict metadata)
        {
            _currentSds.RenameCryptFileOrFolderToConflict(metadata);
        }

        public List<IReadonlyLocalMember> GetCryptContainers()
        {
            return _currentSds.GetCryptContainers();
        }

        public IEnumerable<IReadonlyLocalMember> GetAllCryptEntries()
        {
            return _currentSds.GetAllCryptEntries();
        }

        public Dictionary<string, LocalMember> GetSynced()
        {
            return _currentSds.GetSynced();
        }

        /// <summary>
        /// Checks the main store first, then the multifolder stores in dictionary order, and
        /// returns null when no store has the path.
        /// </summary>
        public IReadonlyLocalMember? GetEntryByPath(string? path)
        {
            var result = _mainStore.GetEntryByPath(path);
            if (result is not null)
            {
                return result;
            }

            return _multifolderStores.Values.Select(syncDataStore => syncDataStore.GetEntryByPath(path))
                .FirstOrDefault(localMember => localMember is not null);
        }

        /// <summary>
        /// Returns true if any store reports the path as crypt. The main store is consulted only
        /// while it is the current store, because it is never in the dictionary. When a multifolder
        /// store is current, that store is checked twice.
        /// </summary>
        public bool IsCryptPath(string? luid, string path)
        {
            if (_currentSds.IsCryptPath(luid, path))
            {
                return true;
            }

            if (_multifolderStores.Any() && _multifolderStores.Values.Any(multifolderStore => multifolderStore.IsCryptPath(luid, path)))
            {
                return true;
            }

            return false;
        }

        public IReadOnlyCollection<IReadonlyLocalMember> GetAllLocalMembers()
        {
            return _currentSds.GetAllLocalMembers();
        }

        public IReadOnlyCollection<IReadonlyCloudMember> GetAllCloudMembers()
        {
            return _currentSds.GetAllCloudMembers();
        }

        public IReadOnlyCollection<IReadonlyLocalMember> GetContainingChildrenRecursively(IReadonlyLocalMember localMember)
        {
            return _currentSds.GetContainingChildrenRecursively(localMember);
        }

        public void DeleteAllCloudMembersWithDeletionPendingFlagRecursively(CloudMember cloudMember)
        {
            _currentSds.DeleteAllCloudMembersWithDeletionPendingFlagRecursively(cloudMember);
        }

        public long Count()
        {
            return _currentSds.Count();
        }

        public bool HasLocalRoot()
        {
            return _currentSds.HasLocalRoot();
        }

        public void PersistOnDemandMember(List<SubscriptionInfo> updatedSubscriptions)
        {
            _currentSds.PersistOnDemandMember(updatedSubscriptions);
        }

        public IReadOnlyCollection<IReadonlyCloudMember> GetCloudMembersByParentPid(string? parentPid)
        {
            return _currentSds.GetCloudMembersByParentPid(parentPid);
        }

        public IReadOnlyCollection<IReadonlyCloudMember> GetModifiedCloudMembers()
        {
            return _currentSds.GetModifiedCloudMembers();
        }

        public void DeleteAllCloudMemberWithDeletionPendingTrue()
        {
            _currentSds.DeleteAllCloudMemberWithDeletionPendingTrue();
        }

        public IReadOnlyCollection<CloudMember> GetCloudMembersByPids(IEnumerable<string?> pids)
        {
            return _currentSds.GetCloudMembersByPids(pids);
        }

        public void UpdateMembersAfterCreateFileLocally(FileCreationData fileCreationData)
        {
            _currentSds.UpdateMembersAfterCreateFileLocally(fileCreationData);
        }

        public void DeleteCloudById(long cloudMemberId)
        {
            _currentSds.DeleteCloudById(cloudMemberId);
        }

        public void UpdateLocalRootLuid(string? newLuid)
        {
            _currentSds.UpdateLocalRootLuid(newLuid);
        }

        public void PrepareDeletionForSync(IList<LocalMember> localMembersToDelete)
        {
            _currentSds.PrepareDeletionForSync(localMembersToDelete);
        }

        public void PrepareInsertAndUpdateForSync(SyncPreparationData syncPreparationData)
        {
            _currentSds.PrepareInsertAndUpdateForSync(syncPreparationData);
        }

        public long GetLastUsedLocalMemberId()
        {
            return _currentSds.GetLastUsedLocalMemberId();
        }

        public List<LocalMember> GetL2RPendingLocalMember()
        {
            return _currentSds.GetL2RPendingLocalMember();
        }

        public void MarkMemberTreeWherePermissionMightHaveChanged(List<long> localMemberIds)
        {
            _currentSds.MarkMemberTreeWherePermissionMightHaveChanged(localMemberIds);
        }

        public void InvalidateCHash(IReadonlyLocalMember readonlyLocalMember)
        {
            _currentSds.InvalidateCHash(readonlyLocalMember);
        }

        /// <summary>
        /// Acts on the main store only, even when a multifolder store is current, unlike
        /// InvalidateCHash just above.
        /// </summary>
        public void InvalidateRootCHashPersistent()
        {
            _mainStore.InvalidateRootCHashPersistent();
        }

        public void ReplaceLuidOnConflictingLocalMember(IReadonlyLocalMember toBeKept, IReadonlyLocalMember toBeRemoved)
        {
            _currentSds.ReplaceLuidOnConflictingLocalMember(toBeKept, toBeRemoved);
        }

        /// <summary>
        /// Delegates to the main store's own method, regardless of which store is current.
        /// </summary>
        public IReadonlyLocalMember? GetEntryByPathFromMain(string? path)
        {
            return _mainStore.GetEntryByPathFromMain(path);
        }

        public void RecalculateFolderSize()
        {
            _currentSds.RecalculateFolderSize();
        }


        public void InsertAsRoot(string luid, ApiMember apiMember)
        {
            _currentSds.InsertAsRoot(luid, apiMember);
        }

        /// <summary>
        /// Reference equality, so this is true only after CreateMain, LoadMain, or a
        /// ReloadMemberGraph call that selected the main store.
        /// </summary>
        public bool IsMainSync => _currentSds == _mainStore;

        /// <summary>
        /// Switches the current store without reloading its member graph. An unknown luid throws
        /// SyncDataStoreNotFoundException and leaves the current store unchanged.
        /// </summary>
        public void LoadSds(string multifolderLuid)
        {
            if (!_multifolderStores.ContainsKey(multifolderLuid))
            {
                throw new SyncDataStoreNotFoundException();
            }

            _currentSds = _multifolderStores[multifolderLuid];
        }

        public void LoadMain()
        {
            _currentSds = _mainStore;
        }

        /// <summary>
        /// Initializes a new data store identified by the multifolder luid.
        /// </summary>
        /// <param name="luid">The unique identifier for the multifolder, that identifies the multifolder store.</param>
        /// <param name="apiMember">The member data of the new multifolder store that is stored as the new store's root member.</param>
        /// <returns>The newly created root member.</returns>
        /// <exception cref="SyncDataStoreAlreadyExistException">
        /// Thrown when a multifolder store with the given luid already exists.
        /// </exception>
        public IReadonlyLocalMember AddMultifolderSds(string luid, ApiMember apiMember)
        {
            // If the main store already holds a member with the new root's pid, that subtree is
            // moved out of the main store before the multifolder store takes it over.
            var localMember = _mainStore.FindLocalByPid(apiMember.Pid);
            if (localMember is not null)
            {
                // Clean main store tree for existing and new multifolder root
                _mainStore.DeleteChildrenRecursively(localMember);
                // Children are deleted before the member itself, and apiMember.Chash is cleared on
                // the caller's object, which is the same object inserted as root below.
                _mainStore.DeletePlainLocalAndCloud(localMember);
                apiMember.Chash = null;
            }

            var multifolderPathItem = _multifolderPathItemFactory.CreateByLuid(luid);
            // The new store is created for the path item of this luid, whereas the main store is
            // created for _syncFolder.
            ISyncDataStore multifolderSds = _syncDataStoreUtilityFactory.CreateSyncDataStore(_syncDbLockerService, multifolderPathItem);
            multifolderSds.Initialize();
            // Registered only after Initialize succeeds. A luid that is already registered makes
            // Add throw after the main store has already been cleaned.
            _multifolderStores.Add(luid, multifolderSds);
            multifolderSds.InsertAsRoot(luid, apiMember);
            
            // Looks up the root that InsertAsRoot just stored, using the same luid.
            return multifolderSds.FindLocalByLuid(luid);
        }

        /// <summary>
        /// Returns null when no store is registered for the luid. Otherwise it writes apiMember as
        /// root into the existing store without calling Initialize on it.
        /// </summary>
        public IReadonlyLocalMember? RestoreMultifolderSds(string luid, ApiMember apiMember)
        {
            _multifolderStores.TryGetValue(luid, out var multifolderSds);

            if (multifolderSds is not null)
            {
                multifolderSds.InsertAsRoot(luid, apiMember);
            
                return multifolderSds.FindLocalByLuid(luid);
            }

            return null;
        }

        /// <summary>
        /// Restores a registered store or adds a new one, so repeated calls for the same luid do
        /// not hit the duplicate Add. For example, the first call for "A" goes through
        /// AddMultifolderSds and a later call for "A" goes through RestoreMultifolderSds.
        /// </summary>
        public IReadonlyLocalMember InitializeSds(string luid, ApiMember apiMember)
        {
            var localMember = RestoreMultifolderSds(luid, apiMember);
            if (localMember is null)
            {
                localMember = AddMultifolderSds(luid, apiMember);
            }
            
            return localMember;
        }

        /// <summary>
        /// Empties the store's local and cloud members before unregistering it. An unknown luid
        /// does nothing, since Remove simply returns false.
        /// </summary>
        public void RemoveMultifolderSds(string luid)
        {
            if (_multifolderStores.TryGetValue(luid, out var multifolderSds))
            {
                multifolderSds.DeleteAllLocalAndCloudMembers();
            }

            _multifolderStores.Remove(luid);
        }

        /// <summary>
        /// Evaluated lazily, so it reflects the dictionary at enumeration time; adding or removing
        /// stores while the result is being enumerated makes the dictionary throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerable<IReadonlyLocalMember> GetInitializedLocalMultifolderRoots()
        {
            return _multifolderStores.Values.Where(sds => sds.IsInitialized()).Select(store => store.GetLocalRoot());
        }

        public bool ContainsInAnyStoreByLocalPid(string pid)
        {
            // Checks the main store first and stops at the first store that has a local member
            // with the pid.
            var result = _mainStore.FindLocalByPid(pid) is not null || _multifolderStores.Values.Any(store => store.FindLocalByPid(pid) is not null);
            return result;
        }

        /// <summary>
        /// Only registers stores; it neither initializes them nor inserts roots. If a luid is
        /// already present, Add throws, and the luids processed earlier in the same call stay
        /// registered.
        /// </summary>
        public void Create(params string[] multifolderLuids)
        {
            foreach (var luid in multifolderLuids)
            {
                var multifolderPathItem = _multifolderPathItemFactory.CreateByLuid(luid);
                ISyncDataStore multifolderSds = _syncDataStoreUtilityFactory.CreateSyncDataStore(_syncDbLockerService, multifolderPathItem);
                _multifolderStores.Add(luid, multifolderSds);
            }
        }

        /// <summary>
        /// Creating or recreating the main store also makes it the current store, so any
        /// multifolder selection is lost.
        /// </summary>
        public void CreateMain()
        {
            _currentSds = _mainStore = _syncDataStoreUtilityFactory.CreateSyncDataStore(_syncDbLockerService, _syncFolder);
        }

        /// <summary>
        /// Works directly on _mainStore, so unlike calling ReloadMemberGraph on the container, it
        /// does not change the current store.
        /// </summary>
        public void InvalidateMainChash()
        {
            
            if (!_mainStore.IsInitialized())
            {
                // The reload is only needed when the main graph is not yet loaded, and uses the
                // main store's own sync folder path as a non-multifolder root.
                var rootData = new SyncRunRootData
                {
                    IsMultifolder = false,
                    LocalRootPath = _mainStore.SyncFolder.SyncFolderPath
                };

                _mainStore.ReloadMemberGraph(rootData);
            }
            _mainStore.InvalidateRootCHashPersistent();
        }

        public void CorrectMoveBetweenStores(SyncPreparationData syncPreparationData)
        {
            _currentSds.CorrectMoveBetweenStores(syncPreparationData);
        }

        /// <summary>
        /// Set difference of registered luids minus the given list. For example, keys {A, B, C}
        /// with the list {B, null} remove A and C; null entries match nothing because keys are
        /// never null.
        /// </summary>
        public void RemoveStoresNotInLuidList(List<string?> multifolderFromDb)
        {
            var strings = multifolderFromDb.ToHashSet();
            // Materialized with ToList before removal, because removing entries while enumerating
            // the dictionary's Keys would throw.
            var list = _multifolderStores.Keys.ToHashSet().Except(strings).ToList();
            // Logged even when nothing is removed, in which case the joined list is empty.
            _logger.Info($"Multifolder Luid to remove from SDS Container: {string.Join(", ", list)}");
            list.ForEach(RemoveMultifolderSds);
        }

        /// <summary>
        /// Main store first, then the multifolder stores in dictionary order, stopping at the first
        /// hit; returns null when no store has the pid.
        /// </summary>
        public IReadonlyCloudMember? FindCloudByPidInAnyStore(string localMemberPid)
        {
            var cloudMember = _mainStore.FindCloudByPid(localMemberPid);
            return cloudMember ?? _multifolderStores.Values.Select(store => store.FindCloudByPid(localMemberPid)).FirstOrDefault(member => member is not null);
        }

        /// <summary>
        /// Runs the delegate against the main store whatever the current store is, and returns its
        /// result.
        /// </summary>
        public T ExecuteOnMainStore<T>(Func<ISyncDataStore, T> predicate)
        {
            return predicate.Invoke(_mainStore);
        }

        public void ExecuteOnMainStore(Action<ISyncDataStore> predicate)
        {
            predicate.Invoke(_mainStore);
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unknown luid, unlike LoadSds, which
        /// throws SyncDataStoreNotFoundException.
        /// </summary>
        public T ExecuteOnMultifolderStore<T>(string multifolderLuid, Func<ISyncDataStore, T> predicate)
        {
            return predicate.Invoke(_multifolderStores[multifolderLuid]);
        }

        /// <summary>
        /// Multifolder results come first in dictionary order and the main store's result comes
        /// last. For example, two multifolder stores produce a three-item list with the main result
        /// at index 2.
        /// </summary>
        public List<T> ExecuteOnAllStores<T>(Func<ISyncDataStore, T> predicate)
        {
            var list = _multifolderStores.Values.Select(predicate).ToList();
            list.Add(predicate.Invoke(_mainStore));

            return list;
        }
    }
}
