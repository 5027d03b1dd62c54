/*
 * Extends the base utility factory so it can also create a sync data store for one given sync
 * folder, using a supplied database lock service.
 */
using Core.DB;
using Core.Sync;
using Sync.Infrastructure;
using Sync.Persistence;

namespace MultifolderFeature.Sync.Persistence
{
    public interface IMultifolderSyncDataStoreUtilityFactory : ISyncDataStoreUtilityFactory
    {
        ISyncDataStore CreateSyncDataStore(ISyncDbLockerService syncDbLockerService, ISyncFolder syncFolder);
    }
}
