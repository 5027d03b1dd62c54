/*
 * Creates a new sync session through one parameterless method.
 */
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public interface ISyncSessionFactory
{
    ISyncSession New();
}
