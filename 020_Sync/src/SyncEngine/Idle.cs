/*
 * Handles the idle state between sync runs. Doorbell messages, filesystem changes, permission
 * changes and an explicit Start all begin a new run with a fresh session and lead to Running.
 * Pause, Suspend and Disable stop services through the service stopper. A websocket error closes
 * the websocket and moves to WaitForReconnecting.
 */
using Core.Sync;
using Sync.Services;
using Sync.Synchronization.SyncEngine;
using ISyncEventManager = Sync.Synchronization.SyncEngine.ISyncEventManager;

namespace Sync.SyncEngine
{
    public class Idle : BaseState
    {
        private readonly IServiceStopper _serviceStopper;
        private readonly ISyncErrorController _syncErrorController;
        private readonly ISyncRun _syncRun;
        private readonly ISyncSessionFactory _syncSessionFactory;

        public Idle(ISyncSessionFactory syncSessionFactory, ISyncErrorController syncErrorController,
            ISyncRun syncRun, IServiceStopper serviceStopper)
        {
            _syncSessionFactory = syncSessionFactory;
            _syncErrorController = syncErrorController;
            _syncRun = syncRun;
            _serviceStopper = serviceStopper;

            SelfState = SyncState.Idle;
        }

        public override SyncState Pause()
        {
            // Pause and Suspend make the same stop call and differ only in the next state: WaitForPause
            // still waits for ServicesStopped, while Suspended is returned at once.
            _serviceStopper.StopBackgroundAndFileWatcherService();
            return SyncState.WaitForPause;
        }

        public override SyncState Start()
        {
            return StartSync();
        }

        public override SyncState Suspend()
        {
            _serviceStopper.StopBackgroundAndFileWatcherService();
            return SyncState.Suspended;
        }

        public override SyncState Disable()
        {
            _serviceStopper.StopBackgroundServiceAndStorageService();
            return SyncState.WaitForDisabled;
        }

        /// <summary>
        /// Only the websocket is closed here. Background services and the file watcher are not
        /// stopped on this path.
        /// </summary>
        public override SyncState OnWebsocketConnectionErrorOccurred()
        {
            _serviceStopper.StopWebSocketServer();
            return SyncState.WaitForReconnecting;
        }

        public override SyncState OnDoorBellMessageReceived()
        {
            return StartSync();
        }

        public override SyncState OnFilesystemChanged()
        {
            return StartSync();
        }

        /// <summary>
        /// The flag is set before StartSync, so the run started there sees the permission change.
        /// </summary>
        public override SyncState OnUserPermissionsChanged()
        {
            _syncRun.UserAclChanged = true;
            return StartSync();
        }

        /// <summary>
        /// Unlike the restart in Paused and InsufficientStorage, this one starts no background
        /// services or file watcher. It only renews the session, clears errors and starts the run.
        /// </summary>
        private SyncState StartSync()
        {
            UpdateSession();
            _syncErrorController.ResetErrors();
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
