/*
 * Picks the server-to-local path mapper on each call: the team folder mapper when the current user
 * has team folder sync enabled and the data store is the main sync, otherwise the default mapper.
 * A new instance is returned each time.
 */
using Common.UserManagement;
using Sync.Persistence;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public class FenbeNixR2LPlainPathMapperFactory : IR2LPlainPathMapperFactory
{
    private readonly ISyncDataStore _syncDataStore;
    private readonly IUserCache _userCache;

    public FenbeNixR2LPlainPathMapperFactory(ISyncDataStore syncDataStore, IUserCache userCache)
    {
        _syncDataStore = syncDataStore;
        _userCache = userCache;
    }

    public IR2LPlainPathMapper GetR2LPlainPathMapper()
    {
        if (_userCache.GetCurrentUser().IsTeamFolderSyncEnabled && _syncDataStore.IsMainSync)
            return new FenbeNixTeamfolderR2LPlainPathMapper(_userCache);

        return new FenbeNixDefaultR2LPlainPathMapper(_syncDataStore);
    }
}
