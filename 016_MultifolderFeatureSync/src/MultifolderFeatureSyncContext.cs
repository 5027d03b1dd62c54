/*
 * Exposes multifolder sync state to the sync engine by combining a read-only multifolder
 * data-access factory, the container of sync data stores and a cache of multifolder root paths.
 * Every call that changes stores or connections (adding or removing a store, ensuring connections,
 * initializing) ends by refreshing the root cache, so IsMultifolderPath and GetSyncFolders see the
 * new roots. Read queries such as GetMultifolderLuids or PathFromLuid build and execute a fresh
 * data-access query on each call. Main-store reads go through ExecuteOnMainStore. Root lookups by
 * luid or pid only consider the container's initialized multifolder roots.
 */
using Common.DB.Models;
using Core.DB;
using Core.Services;
using Core.Sync;
using MultifolderFeature.Common.DataAccess;
using MultifolderFeature.Common.Model;
using MultifolderFeature.Sync.Persistence;
using MultifolderFeature.Sync.Sync;
using Sync.MultifolderInterfaces;
using Sync.Persistence;
using Sync.Persistence.DataTransferObjects;
using Sync.Persistence.SDSManagement;
using Sync.Services;
using Sync.Synchronization.SyncEngine;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MultifolderFeature.Sync;

public class MultifolderFeatureSyncContext : IMultifolderFeatureSyncContext
{
    readonly IMultifolderReadonlyDataAccessFactory _multifolderDataAccess;
    readonly ISyncDataStoreContainer _syncDataStoreContainer;
    readonly ILocalPathService _localPathService;
    readonly IMultifolderConnection _multifolderConnection;
    /// <summary>
    /// Holds the multifolder root sync folders; it is refreshed after each change made here, and
    /// the path checks in this class read from it instead of querying data access.
    /// </summary>
    readonly IMultifolderRootCache _multifolderRootCache;
    readonly IPathComparisonService _pathComparisonService;
    readonly IMultifolderSubscriptionContext _multifolderSubscriptionContext;
    readonly IUnsyncedContent _unsyncedContent;
    readonly IMultifolderSafetyName _multifolderSafetyName;

    public MultifolderFeatureSyncContext(IMultifolderReadonlyDataAccessFactory multifolderDataAccess, ISyncDataStoreContainer syncDataStoreContainer, ILocalPathService localPathService, IMultifolderConnection multifolderConnection, IMultifolderRootCache multifolderRootCache, IPathComparisonService pathComparisonService, IMultifolderSubscriptionContext multifolderSubscriptionContext, IUnsyncedContent unsyncedContent, IMultifolderSafetyName multifolderSafetyName)
    {
        _multifolderDataAccess = multifolderDataAccess;
        _syncDataStoreContainer = syncDataStoreContainer;
        _localPathService = localPathService;
        _multifolderConnection = multifolderConnection;
        _multifolderRootCache = multifolderRootCache;
        _pathComparisonService = pathComparisonService;
        _multifolderSubscriptionContext = multifolderSubscriptionContext;
        _unsyncedContent = unsyncedContent;
        _multifolderSafetyName = multifolderSafetyName;
    }

    /// <summary>
    /// Subscriptions tied to the api member's pid are cleared before the store is created, and the
    /// cache is refreshed only after the container has added the root, so the returned root is
    /// already visible to IsMultifolderPath.
    /// </summary>
    public IReadonlyLocalMember AddMultifolderSds(string luid, ApiMember apiMember)
    {
        _multifolderSubscriptionContext.RemoveSubscriptionsOfLocalMembersToBeDeleted(apiMember.Pid);
        IReadonlyLocalMember multiFolderRoot = _syncDataStoreContainer.AddMultifolderSds(luid, apiMember);
        RefreshCache();
        return multiFolderRoot;
    }

    /// <summary>
    /// Finds the multifolder record whose LocalMemberLuid equals luid, passes that record's luid to
    /// the container for removal, then refreshes the cache so the removed root stops counting as a
    /// multifolder path.
    /// </summary>
    public async Task RemoveMultifolderSds(string luid)
    {
        var multifolderRoot = _multifolderDataAccess.AllMultifolders().Execute().FirstOrDefault(m => m.LocalMemberLuid == luid);
        _syncDataStoreContainer.RemoveMultifolderSds(multifolderRoot.LocalMemberLuid);
        RefreshCache();
    }

    /// <summary>
    /// The cache refresh runs only after Ensure has completed, so the cached roots reflect whatever
    /// connections Ensure added or dropped.
    /// </summary>
    public async Task EnsureMultifolderConnections(ISyncSession syncSession)
    {
        await _multifolderConnection.Ensure(syncSession);
        RefreshCache();
    }

    /// <summary>
    /// Each call executes a new query against the data access layer, so the result is current but
    /// not cached.
    /// </summary>
    public IList<string> GetMultifolderLuids()
    {
        return _multifolderDataAccess.GetMultifolderRootLuidsQuery().Execute();
    }

    public bool ContainsLuid(string luid)
    {
        return _multifolderDataAccess.ContainsMultifolderQuery(luid).Execute();
    }

    public bool ContainsApiPath(string apiPath)
    {
        return _multifolderDataAccess.ContainsApiPathQuery(apiPath).Execute();
    }

    public string PathFromLuid(string luid)
    {
        return _multifolderDataAccess.PathFromLuidQuery(luid).Execute();
    }

    public IList<SyncRunRootData> MultifolderSyncRunRootData()
    {
        return _multifolderDataAccess.SyncRunRootData().Execute();
    }

    public void CorrectMoveBetweenStores(SyncPreparationData syncPreparationData)
    {
        _syncDataStoreContainer.CorrectMoveBetweenStores(syncPreparationData);
    }

    /// <summary>
    /// Both overloads share the generic helper below, so each caller gets back the same element
    /// type it passed in.
    /// </summary>
    public IEnumerable<LocalMember> AddMultifolderLocalMemberRootsForMainRoot(IEnumerable<LocalMember> children)
    {
        return AddMultifolderLocalMemberRootsForMainRoot<LocalMember>(children);
    }

    public IEnumerable<IReadonlyLocalMember> AddMultifolderLocalMemberRootsForMainRoot(IEnumerable<IReadonlyLocalMember> children)
    {
        return AddMultifolderLocalMemberRootsForMainRoot<IReadonlyLocalMember>(children);
    }

    /// <summary>
    /// The database luid list decides which stores are kept; any store in the container whose luid
    /// is not in that list is removed.
    /// </summary>
    public void SynchronizeSyncDataStoresToDb()
    {
        var luidsOfSds = _multifolderDataAccess.GetMultifolderRootLuidsQuery().Execute();
        _syncDataStoreContainer.RemoveStoresNotInLuidList(luidsOfSds);
    }

    /// <summary>
    /// The main-store helpers below all run their lambda through ExecuteOnMainStore, so multifolder
    /// stores are never consulted.
    /// </summary>
    public bool HasLocalMainRoot()
    {
        return _syncDataStoreContainer.ExecuteOnMainStore(store => store.HasLocalRoot());
    }

    public IReadonlyLocalMember MainStoreLocalRoot()
    {
        return _syncDataStoreContainer.ExecuteOnMainStore(store => store.GetLocalRoot());
    }

    public List<IReadonlyLocalMember> MainStoreLocalChildrenById(long parentId)
    {
        return _syncDataStoreContainer.ExecuteOnMainStore(store => store.GetLocalChildrenById(parentId));
    }

    public string LocalPathInMainStore(IReadonlyLocalMember member)
    {
        return _syncDataStoreContainer.ExecuteOnMainStore(store => _localPathService.GetLocalPath(member, store));
    }

    /// <summary>
    /// Only initialized multifolder roots are included, so a store whose root has not been
    /// initialized contributes no pid.
    /// </summary>
    public List<string> MultiFolderRootPids()
    {
        return _syncDataStoreContainer.GetInitializedLocalMultifolderRoots().Select(lm => lm.Pid).ToList();
    }

    /// <summary>
    /// Returns null when no initialized root has this luid; IsMultifolderRename relies on that
    /// null.
    /// </summary>
    public IReadonlyLocalMember MultiFolderRoot(string luid)
    {
        return _syncDataStoreContainer.GetInitializedLocalMultifolderRoots().FirstOrDefault(lm => lm.Luid == luid);
    }

    public async Task InitializeMultifolders()
    {
        await _multifolderConnection.InitializeMultifolder();
        RefreshCache();
    }

    /// <summary>
    /// True when childPath is a sub-path of any cached root, with the root passed as the first
    /// argument to IsSubPath; with no cached roots, Any returns false.
    /// </summary>
    public bool IsMultifolderPath(string childPath)
    {
        return _multifolderRootCache.GetRoots().Any(path => _pathComparisonService.IsSubPath(path, childPath));
    }

    public IEnumerable<ISyncFolder> GetSyncFolders()
    {
        return _multifolderRootCache.GetSyncFolders();
    }

    public string SafetyFolderName(string path)
    {
        return _multifolderSafetyName.Path(path);
    }

    public bool HasUnsyncedChanges(string path)
    {
        return _unsyncedContent.Exists(path);
    }

    /// <summary>
    /// Each sync-run root entry triggers another scan of the initialized roots, so the work grows
    /// with entries times roots.
    /// </summary>
    public bool IsMultifolderRename(string pid)
    {
        // MultiFolderRoot returns null for a luid with no initialized root, and such a luid then
        // does not match.
        return MultifolderSyncRunRootData().Any(data => MultiFolderRoot(data.Luid)?.Pid == pid);
    }

    /// <summary>
    /// Uses string.Equals, an ordinal and case-sensitive match against each ApiRootPath; a path
    /// below a root does not match, only the root path itself.
    /// </summary>
    public bool IsConnectionLost(string apiPath)
    {
        return MultifolderSyncRunRootData().Any(data => apiPath.Equals(data.ApiRootPath));
    }
    
    public bool IsR2LMoveAgainstSyncOrder(string apiMemberPid)
    {
        return _unsyncedContent.IsR2LMoveAgainstSyncOrder(apiMemberPid);
    }

    /// <summary>
    /// Appends the initialized multifolder roots after the given children. For example, children
    /// [a, b] with roots [r1] yields [a, b, r1]. Concat and Cast are lazy, so the cast to T happens
    /// only when the result is enumerated.
    /// </summary>
    IEnumerable<T> AddMultifolderLocalMemberRootsForMainRoot<T>(IEnumerable<T> children) where T : IReadonlyLocalMember
    {
        var multifolderRoots = _syncDataStoreContainer.GetInitializedLocalMultifolderRoots().Cast<T>();
        return children.Concat(multifolderRoots);
    }
    
    /// <summary>
    /// Single place where this class refreshes the root cache; every mutating operation above calls
    /// it as its last step.
    /// </summary>
    void RefreshCache()
    {
        _multifolderRootCache.Refresh();
    }
}
