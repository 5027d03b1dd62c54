/*
 * Declares the multifolder side of a sync, where each multifolder is identified by a luid string.
 * AddMultifolderSds and RemoveMultifolderSds take a luid, and other members map luids to paths,
 * roots and sync run root data. It also exposes the main store's local root and its children by
 * parent id, and offers yes/no checks keyed by path, pid or API path. The
 * AddMultifolderLocalMemberRootsForMainRoot overloads take and return sequences of writable or
 * read-only local members.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.DB.Models;
using Core.Sync;
using Sync.Persistence.DataTransferObjects;
using Sync.Synchronization.SyncEngine;

namespace Sync.MultifolderInterfaces;

public interface IMultifolderFeatureSyncContext
{
    IReadonlyLocalMember AddMultifolderSds(string luid, ApiMember apiMember);
    Task RemoveMultifolderSds(string luid);
    Task EnsureMultifolderConnections(ISyncSession syncSession);
    IList<string> GetMultifolderLuids();
    bool ContainsLuid(string luid);
    bool ContainsApiPath(string apiPath);
    string PathFromLuid(string luid);
    IList<SyncRunRootData> MultifolderSyncRunRootData();
    void CorrectMoveBetweenStores(SyncPreparationData syncPreparationData);

    IEnumerable<LocalMember> AddMultifolderLocalMemberRootsForMainRoot(IEnumerable<LocalMember> children);
    IEnumerable<IReadonlyLocalMember> AddMultifolderLocalMemberRootsForMainRoot(IEnumerable<IReadonlyLocalMember> children);
    void SynchronizeSyncDataStoresToDb();

    bool HasLocalMainRoot();
    IReadonlyLocalMember MainStoreLocalRoot();
    List<IReadonlyLocalMember> MainStoreLocalChildrenById(long parentId);
    string LocalPathInMainStore(IReadonlyLocalMember member);
    List<string> MultiFolderRootPids();

    IReadonlyLocalMember MultiFolderRoot(string luid);

    Task InitializeMultifolders();

    bool IsMultifolderPath(string path);
    IEnumerable<ISyncFolder> GetSyncFolders();
    string SafetyFolderName(string path);
    bool HasUnsyncedChanges(string path);
    bool IsMultifolderRename(string pid);
    bool IsConnectionLost(string apiPaths);
    bool IsR2LMoveAgainstSyncOrder(string apiMemberPid);
}
