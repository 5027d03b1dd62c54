/*
 * Builds root data for reloading the sync data store in the single-folder case. It reads the
 * current user's sync folder path and looks up that path's luid.
 */
using Common.UserManagement;
using Core.Services;
using Core.Sync;

namespace Sync.SyncEngine;

public class ClassicSyncRunRootDataFactory : IClassicSyncRunRootDataFactory
{
    private readonly ILuidFactory _luidFactory;
    private readonly IUserCache _userCache;

    public ClassicSyncRunRootDataFactory(IUserCache userCache, ILuidFactory luidFactory)
    {
        _userCache = userCache;
        _luidFactory = luidFactory;
    }

    public SyncRunRootData CreateForSyncDataStoreReload()
    {
        var user = _userCache.GetCurrentUser();
        // The same path serves both for the luid lookup and as LocalRootPath, so the two match.
        var luid = _luidFactory.GetLuidByPath(user.SyncFolderPath);
        return new SyncRunRootData
        {
            Luid = luid,
            LocalRootPath = user.SyncFolderPath,
            IsMultifolder = false
        };
    }
}
