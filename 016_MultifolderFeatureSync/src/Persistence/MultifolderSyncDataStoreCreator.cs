/*
 * Builds the sync data stores at startup. The main store is created first, then one store per
 * multifolder luid from the feature context, and the container is initialized only after all of
 * them exist. That initialization is what the remote connection's app-start check reads.
 */
using Sync.Infrastructure;
using Sync.Persistence.SDSManagement;
using Sync.MultifolderInterfaces;
using System.Linq;

namespace MultifolderFeature.Sync.Persistence;

public class MultifolderSyncDataStoreCreator : ISyncDataStoreCreator
{
    private readonly ISyncDataStoreContainer _syncDataStore;
    private readonly IMultifolderFeatureSyncContext _multifolderFeatureSyncContext;

    public MultifolderSyncDataStoreCreator(ISyncDataStoreContainer syncDataStore,
                                           IMultifolderFeatureSyncContext multifolderFeatureSyncContext)
    {
        _syncDataStore = syncDataStore;
        _multifolderFeatureSyncContext = multifolderFeatureSyncContext;
    }

    public void CreateSyncDataStores()
    {
        var multifolderLuids = _multifolderFeatureSyncContext.GetMultifolderLuids();
        _syncDataStore.CreateMain();
        _syncDataStore.Create(multifolderLuids.ToArray());
        _syncDataStore.Initialize();
    }
}
