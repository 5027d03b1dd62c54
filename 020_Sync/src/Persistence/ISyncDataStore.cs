/*
 * Declares one store of local and cloud member records. It offers lookups by id, luid, pid, path
 * and name, bulk and single updates, recursive deletions, and composite operations named for L2R
 * and R2L changes to plain and crypt files, folders and containers. Initialize, ReloadMemberGraph
 * (fed a SyncRunRootData) and UninitializeMemberGraph manage the underlying member graph, and
 * IsInitialized answers as a bool. Many composite methods take one metadata object or a
 * LocalMember and CloudMember pair, so a single call covers both sides of a member.
 */
using System;
using System.Collections.Generic;
using Common.DB.Models;
using Core.Models;
using Core.Properties;
using Core.Sync;
using Sync.Persistence.DataTransferObjects;
using Sync.Persistence.SDSManagement;

namespace Sync.Persistence;

public interface ISyncDataStore
{
    /// <summary>
    /// Get-only, so callers cannot swap the folder through this contract.
    /// </summary>
    ISyncFolder SyncFolder { get; }
    bool IsMainSync { get; }
    /// <summary>
    /// This local root path is the total folder path from the local root to the actual share.
    /// Example: We have a share "TestApp123" located in a multifolder "mf1". This multifolder is located
    /// inside our "sync" folder. So we will get the path "sync/mf1/TestApp123"
    /// </summary>
    string? CurrentApiSyncRootPath { get; set; }

    /// <summary>
    /// Takes the same SyncRunRootData type that ISyncDataStoreInitializer.InitializeMemberGraph
    /// consumes.
    /// </summary>
    void ReloadMemberGraph(SyncRunRootData rootData);

    void UninitializeMemberGraph();

    void Initialize();

    bool IsInitialized();

    /// <summary>
    /// The local root comes back as a read-only view, while GetCloudRoot below returns a mutable
    /// CloudMember.
    /// </summary>
    IReadonlyLocalMember GetLocalRoot();

    CloudMember GetCloudRoot();

    IEnumerable<IReadonlyLocalMember> GetLocalMembersToSync();

    /// <summary>
    /// These bool checks test presence by local id or luid without needing a member back.
    /// </summary>
    bool ContainsByLocalId(long localMemberId);

    bool ContainsContainer(string luid);

    /// <summary>
    /// The Find methods return mutable LocalMember or CloudMember objects, unlike the Get queries,
    /// which hand out IReadonlyLocalMember views.
    /// </summary>
    LocalMember FindLocalById(long localMemberId);

    LocalMember FindLocalByLuid(string luid);

    /// <summary>
    /// Returns the member and its root path information in one LocalMemberWithRootPath result, so
    /// no second lookup is needed.
    /// </summary>
    LocalMemberWithRootPath FindLocalMemberWithRootInfo(string luid);

    LocalMember FindLocalByPid(string pid);

    CloudMember FindCloudById(long id);

    CloudMember FindCloudByPid(string pid);

    /// <summary>
    /// Pairs a luid with an ApiMember to seed the root of this store.
    /// </summary>
    void InsertAsRoot(string luid, ApiMember apiMember);

    /// <summary>
    /// The list overloads update many members in one call; the single-member Update overloads below
    /// handle one at a time.
    /// </summary>
    void UpdateAll(List<LocalMember> localMembers);

    void UpdateAll(List<CloudMember> cloudMembers);

    void Update(LocalMember localMember);

    void Update(CloudMember cloudMember);

    /// <summary>
    /// Updates a local member together with two further LocalMember arguments, named key and
    /// overflow, in one call.
    /// </summary>
    void Update(LocalMember localMember, LocalMember key, LocalMember overflow);

    void DeleteAllLocalAndCloudMembers();

    void DeleteChildrenRecursively(LocalMember localFolder);

    void DeleteCloudMemberChildrenRecursively(LocalMember localFolder);

    /// <summary>
    /// Returns members flagged as unreadable or unwritable as read-only views.
    /// </summary>
    List<IReadonlyLocalMember> GetUnreadableAndUnwritableLocalNodes();

    List<LocalMember> GetModifiedTreeBranches();

    List<IReadonlyLocalMember> GetLocalChildrenById(long id);

    void DeleteCryptFileLocalAndCloud(IReadonlyLocalMember localMember);

    IReadonlyLocalMember GetParentOf(IReadonlyLocalMember localMember);

    void ResetAllLuids();

    /// <summary>
    /// The dictionary maps a local member id to its new luid. For example, an entry for id 7
    /// assigns that string to member 7.
    /// </summary>
    void UpdateLuidsFromIds(Dictionary<long, string> idToNewLuid);

    /// <summary>
    /// Returns a list because several siblings can share one name when case is ignored.
    /// GetByParentIdAndName below returns a single member.
    /// </summary>
    List<IReadonlyLocalMember> GetByParentIdAndCaseInsensitiveName(long parentId, string localName);

    IReadonlyLocalMember GetByParentIdAndName(long parentId, string localName);

    /// <summary>
    /// Like GetByParentIdAndName, but returns every match as an IList instead of one member.
    /// </summary>
    IList<IReadonlyLocalMember> GetCollectionByParentIdAndName(long parentId, string localName);

    IReadonlyLocalMember GetByParentAndName(IReadonlyLocalMember parent, string localName);

    List<IReadonlyLocalMember> GetFilesWithoutPid();

    /// <summary>
    /// Local members are addressed by id and cloud members by pid, each in its own list.
    /// </summary>
    void DeleteLocalByIdsAndCloudByPids(List<long> localIds, List<string> cloudPids);

    void R2LDeleteCryptFile(LocalMember localMember);

    void R2LDeletePlainFile(LocalMember localMember);

    void L2RCreatePlainElement(LocalMember localMember, CloudMember cloudMember);

    /// <summary>
    /// File and folder crypt creation take both key and overflow metadata; container creation at
    /// the next method takes key metadata only.
    /// </summary>
    void L2RCreateCryptFile(LocalMember localMember, CloudMember cloudMember, KeyFileMetadata keyMetadata,
        OverflowFileMetadata overflowMetadata);

    void L2RCreateCryptContainer(LocalMember localMember, CloudMember cloudMember,
        KeyFileMetadata keyMetadata);

    void L2RCreateCryptFolder(LocalMember localMember, CloudMember cloudMember, KeyFileMetadata keyMetadata,
        OverflowFileMetadata overflowMetadata);

    void R2LUpdateCryptMemberAfterPidRebuild(LocalMember localMember, CloudMember cloudMember,
        KeyFileMetadata keyMetadata, OverflowFileMetadata overflowMetadata);

    void R2LUpdatePlainMemberAfterPidRebuild(LocalMember localMember, CloudMember cloudMember);

    /// <summary>
    /// Both ids are nullable, so either kind of metadata may be absent.
    /// </summary>
    void CleanupCryptMetadata(long? keyId, long? overflowId);

    void DeleteAllCryptMemberAndInvalidateParentChashes();

    /// <summary>
    /// Takes the new api root pid, whether the root is a multifolder, the new parent pid, and pids
    /// that must survive the preparation.
    /// </summary>
    void PrepareForPidRebuild(string newApiRootPid, bool isMultifolder, string newParentPid,
        List<string> pidsToNotDelete);

    void DeletePlainLocalAndCloud(LocalMember localMember);

    void R2LRenameMovePlainFile(MetadataForR2LMove metadataForR2LMove);

    void R2LRenameMovePlainFolder(MetadataForR2LMove metadataForR2LMove);

    void R2LCreatePlainFile(MetadataForR2LCreate metadataForR2LCreate);

    void R2LCreatePlainFolder(MetadataForR2LCreate metadataForR2LCreate);

    void L2RRenameMoveCryptFile(MetadataForUpdateCryptMember metadataForUpdateCrypt);

    void L2RRenameMoveCryptFolder(MetadataForUpdateCryptMember metadataForUpdateCrypt);

    void L2RRenameMoveCryptContainer(MetadataForUpdateCryptMember metadataForUpdateCrypt);

    void MergePlainFileMetadata(MetadataForMerge metadata);

    void MergePlainFolderMetadata(MetadataForMerge metadata);

    void PersistPlainMetadata(MetadataForUpdatePlainMember metadataForUpdate);

    void PersistCryptMetadata(MetadataForUpdateCryptMember metadataForUpdate);

    /// <summary>
    /// The key file bytes are nullable, so a rename can go through without new key file content.
    /// </summary>
    void RenameCryptContainerToConflict(long containerId, string newRandomContainerName, string newPlainName,
        byte[]? newKeyFileBytes);

    void RenameCryptFileOrFolderToConflict(MetadataForRenameCryptMemberToConflict metadata);

    List<IReadonlyLocalMember> GetCryptContainers();

    IEnumerable<IReadonlyLocalMember> GetAllCryptEntries();

    /// <summary>
    /// Returns synced local members in a dictionary keyed by string.
    /// </summary>
    Dictionary<string, LocalMember> GetSynced();

    IReadonlyLocalMember GetEntryByPath(string path);

    bool IsCryptPath(string luid, string path);

    [Obsolete("Only used for Systemtest")]
    IReadOnlyCollection<IReadonlyLocalMember> GetAllLocalMembers();

    IReadOnlyCollection<IReadonlyCloudMember> GetAllCloudMembers();

    IReadOnlyCollection<IReadonlyLocalMember> GetContainingChildrenRecursively(IReadonlyLocalMember localMember);

    void DeleteAllCloudMembersWithDeletionPendingFlagRecursively(CloudMember cloudMember);

    long Count();

    bool HasLocalRoot();

    void PersistOnDemandMember(List<SubscriptionInfo> updatedSubscriptions);

    /// <summary>
    /// parentPid is annotated NotNull.
    /// </summary>
    IReadOnlyCollection<IReadonlyCloudMember> GetCloudMembersByParentPid(
        [NotNull]
        string parentPid);

    IReadOnlyCollection<IReadonlyCloudMember> GetModifiedCloudMembers();

    void DeleteAllCloudMemberWithDeletionPendingTrue();

    IReadOnlyCollection<CloudMember> GetCloudMembersByPids(IEnumerable<string> pids);

    void UpdateMembersAfterCreateFileLocally(FileCreationData fileCreationData);

    void DeleteCloudById(long cloudMemberId);

    void UpdateLocalRootLuid(string newLuid);

    void PrepareDeletionForSync(IList<LocalMember> localMembersToDelete);

    void PrepareInsertAndUpdateForSync(SyncPreparationData syncPreparationData);

    /// <summary>
    /// Returns the highest local member id as a long.
    /// </summary>
    long GetLastUsedLocalMemberId();

    List<LocalMember> GetL2RPendingLocalMember();

    /// <summary>
    /// used by AppStartup/Setup!
    /// </summary>
    void MarkMemberTreeWherePermissionMightHaveChanged(List<long> localMemberIds);

    void InvalidateCHash(IReadonlyLocalMember readonlyLocalMember);

    void InvalidateRootCHashPersistent();

    /// <summary>
    /// Argument order matters: the first member is kept and the second is removed.
    /// </summary>
    void ReplaceLuidOnConflictingLocalMember(IReadonlyLocalMember toBeKept, IReadonlyLocalMember toBeRemoved);

    IReadonlyLocalMember GetEntryByPathFromMain(string path);

    /// <summary>
    /// Same signature as ISyncDataStoreContainer.CorrectMoveBetweenStores.
    /// </summary>
    void CorrectMoveBetweenStores(SyncPreparationData syncPreparationData);

    void RecalculateFolderSize();
}
