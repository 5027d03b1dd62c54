/*
 * Declares one parameterless call that creates the sync data stores.
 */
namespace Sync.Infrastructure;

public interface ISyncDataStoreCreator
{
    void CreateSyncDataStores();
}
