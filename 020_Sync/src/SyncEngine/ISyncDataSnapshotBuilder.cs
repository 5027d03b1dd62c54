/*
 * Builds a local sync data snapshot, optionally starting from a given path.
 */
using System.Threading;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public interface ISyncDataSnapshotBuilder
{
    LocalSyncDataSnapshot BuildLocalSyncDataSnapshot(CancellationToken cancellationToken, string startPath = null);
}
