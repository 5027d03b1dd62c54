/*
 * Handles the state while a reconnection is under way. On a reconnect it either keeps a sync run
 * that is still running or starts a fresh one, ending in Running in both cases. Cancel and Pause
 * abandon the reconnection and head for WaitForOffline. Suspend and Disable stop the run and the
 * reconnection. On each of these four paths the internet connection tester begins waiting for a
 * reconnect again.
 */
using Core.Services;
using Core.Sync;
using Sync.Services;

namespace Sync.SyncEngine
{
    public class Reconnecting : BaseState
    {
        private readonly IBackgroundServiceManager _backgroundServiceManager;
        private readonly IGlobalSyncRunInformationReadOnly _globalSyncRunInformation;
        private readonly IInternetConnectionTester _internetConnectionTester;
        private readonly IServiceStopper _serviceStopper;
        private readonly ISyncErrorController _syncErrorController;
        private readonly ISyncRun _syncRun;
        private readonly ISyncSessionFactory _syncSessionFactory;

        public Reconnecting(IInternetConnectionTester internetConnectionTester, IServiceStopper serviceStopper,
            ISyncRun syncRun, IBackgroundServiceManager backgroundServiceManager,
            ISyncSessionFactory syncSessionFactory, ISyncErrorController syncErrorController,IGlobalSyncRunInformationReadOnly globalSyncRunInformation)
        {
            _internetConnectionTester = internetConnectionTester;
            _serviceStopper = serviceStopper;
            _syncRun = syncRun;
            _backgroundServiceManager = backgroundServiceManager;
            _syncSessionFactory = syncSessionFactory;
            _syncErrorController = syncErrorController;
            _globalSyncRunInformation = globalSyncRunInformation;

            SelfState = SyncState.Reconnecting;
        }

        public override SyncState Cancel()
        {
            return CancelAndGoOffline();
        }

        /// <summary>
        /// There is no paused target here, so Pause is handled exactly as Cancel.
        /// </summary>
        public override SyncState Pause()
        {
            return CancelAndGoOffline();
        }

        public override SyncState Suspend()
        {
            _serviceStopper.StopSyncRunAndBackgroundServiceAndFileWatcherAndCancelReconnection();
            // The reconnection is cancelled and then the wait starts again, so a later reconnect
            // can still wake the client from Suspended or WaitForDisabled.
            _internetConnectionTester.BeginWaitingForReconnect();
            return SyncState.Suspended;
        }

        public override SyncState Disable()
        {
            _serviceStopper.StopSyncRunAndBackgroundServiceAndCancelReconnection();
            _internetConnectionTester.BeginWaitingForReconnect();
            return SyncState.WaitForDisabled;
        }

        /// <summary>
        /// If a run is still marked running, its session is kept and only background services are
        /// restarted; otherwise a new session and run are started. For example, with IsRunning true
        /// no session is created and errors are not reset.
        /// </summary>
        public override SyncState OnReconnect()
        {
            if(_globalSyncRunInformation.IsRunning)
            {
                _backgroundServiceManager.StartServices();
                return SyncState.Running;
            }
            return StartSync();
        }

        /// <summary>
        /// Stops the run, the background services and the reconnection, and raises the no-internet
        /// event. It then restarts the reconnect wait before returning WaitForOffline.
        /// </summary>
        private SyncState CancelAndGoOffline()
        {
            _serviceStopper.StopSyncRunAndBackgroundServiceAndCancelReconnectionAndRaiseNoInternet();
            _internetConnectionTester.BeginWaitingForReconnect();
            return SyncState.WaitForOffline;
        }

        /// <summary>
        /// Errors are reset and background services started before the run starts.
        /// </summary>
        private SyncState StartSync()
        {
            UpdateSession();
            _syncErrorController.ResetErrors();
            _backgroundServiceManager.StartServices();
            _syncRun.Start();

            return SyncState.Running;
        }

        private void UpdateSession()
        {
            var session = _syncSessionFactory.New();
            Machine.Session = session;
            _syncRun.SyncSession = session;
        }
    }
}
