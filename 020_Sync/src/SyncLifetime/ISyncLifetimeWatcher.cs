/*
 * Logs the sync process lifecycle: initialization, heartbeats and end.
 */
namespace Sync.SyncLifetime
{
    public interface ISyncLifetimeWatcher
    {
        void LogProcessInitialized();
        void LogProcessHeartBeat();
        void LogProcessEnded();
    }
}
