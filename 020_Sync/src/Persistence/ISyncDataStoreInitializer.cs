/*
 * Builds a member graph from SyncRunRootData; ISyncDataStoreUtilityFactory creates instances for a
 * given IMemberGraph.
 */
using Common.Infrastructure;
using Core.Sync;

namespace Sync.Persistence;

// ReSharper disable once InconsistentNaming
[NoIocRegistrationRequired]
public interface ISyncDataStoreInitializer
{
    void InitializeMemberGraph(SyncRunRootData rootData);
}
