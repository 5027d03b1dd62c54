/*
 * Stops combinations of sync-related services: sync run, background service, file watcher, storage
 * service, web socket server and reconnection. Most methods are named after the set they stop, and
 * some also raise logout, no-internet or API-unavailable notices. ServicesStopped lets listeners
 * react.
 */
using Common.Infrastructure;
namespace Sync.SyncEngine
{
    public delegate void OnServicesStopped();

    public interface IServiceStopper
    {
        event OnServicesStopped ServicesStopped;

        void CancelSync();
        void StopBackgroundAndFileWatcherService();
        void StopSyncRunAndBackgroundServiceAndFileWatcher();
        void StopSyncRunAndBackgroundServiceAndStorageService();
        void StopBackgroundServiceAndStorageService();
        void StopBackgroundServiceAndStorageServiceAndRaiseLogout(string logoutReason);
        void StopSyncRunAndBackgroundServiceAndCancelReconnectionAndRaiseNoInternet();
        void StopSyncRunAndBackgroundServiceAndFileWatcherAndCancelReconnection();
        void StopBackgroundServiceAndRaiseNotInternet();
        void StopBackgroundServiceAndRaiseApiNotAvailable();
        void StopSyncRunAndBackgroundServiceAndCancelReconnection();
        void StopWebSocketServer();
        void StopBackgroundService();
    }
}
