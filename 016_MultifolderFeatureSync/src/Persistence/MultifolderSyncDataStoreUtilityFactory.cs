/*
 * Factory that creates SyncDataStore instances, passing itself as the utility factory and reusing
 * the base class's database connection manager.
 */
using Common.IoC;
using Common.Logging;
using Core.DB;
using Core.Logging;
using Core.Sync;
using Sync.Persistence;
using Sync.Persistence.SDSManagement;

namespace MultifolderFeature.Sync.Persistence;

public class MultifolderSyncDataStoreUtilityFactory : SyncDataStoreUtilityFactory, IMultifolderSyncDataStoreUtilityFactory
{
    public MultifolderSyncDataStoreUtilityFactory(ISyncDbConnectionManager dbConnectionManager) : base(dbConnectionManager)
    {
    }

    public ISyncDataStore CreateSyncDataStore(ISyncDbLockerService syncDbLockerService, ISyncFolder syncFolder)
    {
        // A memory logger is resolved from the IoC container on each call, not injected through
        // the constructor.
        return new SyncDataStore(this,
            syncDbLockerService,
            syncFolder,
            IoCContainer.Resolve<IMemoryLogger>());
    }
}
