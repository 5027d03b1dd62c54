using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

/// <summary>
/// Returns a new session with PidRebuild false and empty transfer info on each call.
/// </summary>
public class SyncSessionFactory : ISyncSessionFactory
{
	public ISyncSession New() => new SyncSession();
}
