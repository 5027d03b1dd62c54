/*
 * Stops combinations of sync services and reports completion through one event. Each public method
 * first starts a barrier: a background task that polls a condition for up to ten seconds and then
 * raises ServicesStopped. The method then makes its stop calls, some of them on tasks that set a
 * private flag when done. The barrier's condition reads those flags together with the run,
 * reconnection and websocket states. Callers get no return value; they learn that stopping has
 * ended only through the event.
 */
using System.Threading.Tasks;
using Common.Adapter;
using Sync.Services;
using Sync.WebSocket;
using IPC = Sync.IPC;

namespace Sync.SyncEngine
{
    public class ServiceStopper : IServiceStopper
    {
        private readonly IBackgroundServiceManager _backgroundServiceManager;
        private readonly IGlobalSyncRunInformationReadOnly _globalSyncRunInformation;
        private readonly IReconnection _reconnection;
        private readonly IStorageService _storageService;
        private readonly ISyncRun _syncRun;
        private readonly IPC.ISyncToAppCommunicator _syncToAppCommunicator;
        private readonly ITask _task;
        private readonly IWebSocketClient _webSocketClient;
        /// <summary>
        /// Each method that waits on one of these flags resets it to false before starting its barrier,
        /// and the flag is set to true only once the matching step of that call has finished.
        /// </summary>
        private bool _apiNotAvailableEventRaised;
        private bool _logoutFinished;
        private bool _noInternetConnectionEventRaised;
        private bool _storageServiceStopped;

        public ServiceStopper(IBackgroundServiceManager backgroundServiceManager, IStorageService storageService, ISyncRun syncRun,
            ITask task, IReconnection reconnection, IPC.ISyncToAppCommunicator syncToAppCommunicator,
            IWebSocketClient webSocketClient, IGlobalSyncRunInformationReadOnly globalSyncRunInformation)
        {
            _backgroundServiceManager = backgroundServiceManager;
            _storageService = storageService;
            _syncRun = syncRun;
            _task = task;
            _reconnection = reconnection;
            _syncToAppCommunicator = syncToAppCommunicator;
            _webSocketClient = webSocketClient;
            _globalSyncRunInformation = globalSyncRunInformation;
        }

        /// <summary>
        /// Raised once per public call, from that call's barrier task, when its condition holds or
        /// ten seconds have passed, whichever comes first.
        /// </summary>
        public event OnServicesStopped ServicesStopped;

        public void CancelSync()
        {
            // The barrier starts before Cancel, so the wait covers the whole cancellation. It ends
            // when no run is reported running.
            BeginBarrier(() => !_globalSyncRunInformation.IsRunning);

            _syncRun.Cancel();
        }

        public void StopBackgroundAndFileWatcherService()
        {
            // Waits only for the websocket to be closed. The file watcher and background services
            // are stopped without a condition of their own.
            BeginBarrier(() => _webSocketClient.IsClosed());

            _storageService.StopFileWatcher();
            _backgroundServiceManager.StopServices();
        }

        public void StopSyncRunAndBackgroundServiceAndFileWatcher()
        {
            BeginBarrier(() => !_globalSyncRunInformation.IsRunning && _webSocketClient.IsClosed());

            _storageService.StopFileWatcher();
            _syncRun.Cancel();
            _backgroundServiceManager.StopServices();
        }

        public void StopSyncRunAndBackgroundServiceAndStorageService()
        {
            _storageServiceStopped = false;
            BeginBarrier(() => !_globalSyncRunInformation.IsRunning && _storageServiceStopped && _webSocketClient.IsClosed());

            _syncRun.Cancel();
            _backgroundServiceManager.StopServices();
            // The storage service stops on a separate task. StopStorageService sets
            // _storageServiceStopped afterwards, and the barrier needs that flag before it can end
            // early.
            _task.Run(StopStorageService);
        }

        public void StopBackgroundServiceAndStorageService()
        {
            _storageServiceStopped = false;
            BeginBarrier(() => _storageServiceStopped && _webSocketClient.IsClosed());

            _backgroundServiceManager.StopServices();
            _task.Run(StopStorageService);
        }

        public void StopBackgroundServiceAndStorageServiceAndRaiseLogout(string logoutReason)
        {
            _logoutFinished = false;
            _storageServiceStopped = false;
            BeginBarrier(() => _logoutFinished && _storageServiceStopped && _webSocketClient.IsClosed());

            // Logout is raised on its own task alongside the storage stop. The barrier ends when
            // both tasks have set their flags and the websocket is closed. For example, if logout
            // takes 2 s and storage takes 4 s, the event comes at about 4 s.
            _task.Run(() => RaiseLogout(logoutReason));
            _backgroundServiceManager.StopServices();
            _task.Run(StopStorageService);
        }

        public void StopSyncRunAndBackgroundServiceAndCancelReconnectionAndRaiseNoInternet()
        {
            _noInternetConnectionEventRaised = false;
            BeginBarrier(() => !_globalSyncRunInformation.IsRunning && _noInternetConnectionEventRaised && _reconnection.ReconnectionFinished && _webSocketClient.IsClosed());

            _reconnection.Cancel();
            _syncRun.Cancel();
            _backgroundServiceManager.StopServices();
            _task.Run(RaiseNoInternetConnectionEvent);
        }

        public void StopBackgroundServiceAndRaiseNotInternet()
        {
            _noInternetConnectionEventRaised = false;
            BeginBarrier(() => _noInternetConnectionEventRaised && _webSocketClient.IsClosed());

            _backgroundServiceManager.StopServices();
            _task.Run(RaiseNoInternetConnectionEvent);
        }

        public void StopBackgroundServiceAndRaiseApiNotAvailable()
        {
            _apiNotAvailableEventRaised = false;
            BeginBarrier(() => _apiNotAvailableEventRaised && _webSocketClient.IsClosed());

            _backgroundServiceManager.StopServices();
            _task.Run(RaiseApiNotAvailableEvent);
        }

        public void StopSyncRunAndBackgroundServiceAndCancelReconnection()
        {
            // No flag is reset here, because every part of this condition is read from the run,
            // reconnection and websocket objects.
            BeginBarrier(() => !_globalSyncRunInformation.IsRunning && _reconnection.ReconnectionFinished && _webSocketClient.IsClosed());

            _reconnection.Cancel();
            _syncRun.Cancel();
            _backgroundServiceManager.StopServices();
        }

        /// <summary>
        /// Closes the websocket directly. The barrier ends as soon as IsClosed reports true.
        /// </summary>
        public void StopWebSocketServer()
        {
            BeginBarrier(() => _webSocketClient.IsClosed());

            _webSocketClient.CloseConnection("StopWebSocketServer");
        }

        public void StopBackgroundService()
        {
            BeginBarrier(() => _webSocketClient.IsClosed());

            _backgroundServiceManager.StopServices();
        }

        public void StopSyncRunAndBackgroundServiceAndFileWatcherAndCancelReconnection()
        {
            BeginBarrier(() => !_globalSyncRunInformation.IsRunning && _reconnection.ReconnectionFinished && _webSocketClient.IsClosed());

            _reconnection.Cancel();
            _storageService.StopFileWatcher();
            _syncRun.Cancel();
            _backgroundServiceManager.StopServices();
        }

        /// <summary>
        /// The flag is set only after StopStorageService returns. If that call throws, the flag
        /// stays false and the barrier runs to its ten-second limit.
        /// </summary>
        private void StopStorageService()
        {
            _storageService.StopStorageService();
            _storageServiceStopped = true;
        }

        private void RaiseLogout(string logoutReason)
        {
            _syncToAppCommunicator.OnRaiseLogout(logoutReason);
            _logoutFinished = true;
        }

        /// <summary>
        /// The event is raised to the app first and the flag is set after, so the barrier waits for
        /// the app call to return.
        /// </summary>
        private void RaiseNoInternetConnectionEvent()
        {
            _syncToAppCommunicator.OnRaiseNoInternetConnectionEvent();
            _noInternetConnectionEventRaised = true;
        }

        private void RaiseApiNotAvailableEvent()
        {
            _syncToAppCommunicator.OnRaiseApiNotAvailableEvent();
            _apiNotAvailableEventRaised = true;
        }

        /// <summary>
        /// <u>Note: </u> Will only work if waitFunc can only get true once, once it gets true it has to stay true. Like `_backgroundServiceManager.AreServicesStopped == true`
        /// </summary>
        private void BeginBarrier(System.Func<bool> waitFunc)
        {
            // Task.Run puts the polling on the thread pool, so the caller goes on at once with its
            // stop calls.
            System.Threading.Tasks.Task.Run(() => WaitForCompletion(waitFunc));
        }

        private void WaitForCompletion(System.Func<bool> waitFunc)
        {
            // The result of SpinUntil is not used. ServicesStopped is raised both when the
            // condition held and when ten seconds passed without it.
            System.Threading.SpinWait.SpinUntil(waitFunc, System.TimeSpan.FromSeconds(10));
            ServicesStopped?.Invoke();
        }
    }
}
