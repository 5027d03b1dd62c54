using Sync.Persistence;
using Sync.Persistence.SDSManagement;

namespace MultifolderFeature.Sync.Persistence
{
    /// <summary>
    /// An interface for multifolderfeature implemented classes that provide a SyncDataStoreContainer.
    /// </summary>
    public interface ISyncDataStoreProvider
    {
        /// <summary>
        /// Use this to obtain a SyncDataStoreContainer, see <see cref="GetSyncDataStore()" /> for an alternative.
        /// </summary>
        ISyncDataStoreContainer GetSyncDataStoreContainer();

        /// <summary>
        /// This is a convenience method, it returns the SyncDataStoreContainer member of the SyncDataStoreProvider
        /// as a data store.
        /// </summary>
        ISyncDataStore GetSyncDataStore();

    }

    /// <summary>
    /// Hands out the single registered container, both as a container and, when it implements the
    /// interface, as a data store.
    /// </summary>
    public class SyncDataStoreProvider : ISyncDataStoreProvider
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so every caller sees the same container.
        /// </summary>
        private readonly ISyncDataStoreContainer _storeContainer;

        public SyncDataStoreProvider(ISyncDataStoreContainer storeContainer)
        {
            _storeContainer = storeContainer;
        }

        public ISyncDataStoreContainer GetSyncDataStoreContainer()
        {
            return _storeContainer;
        }

        /// <summary>
        /// Returns the container as a data store, or null if it is not one.
        /// </summary>
        public ISyncDataStore GetSyncDataStore()
        {
            // The "as" cast gives null instead of throwing when the container does not implement
            // ISyncDataStore, so callers must check the result.
            return _storeContainer as ISyncDataStore;
        }
    }
}
