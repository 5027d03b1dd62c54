/*
 * Handles the state with no internet connection. Cancel restarts background services and returns
 * to Idle. Pause, Suspend and Disable stop services instead. Every exit except OnReconnect cancels
 * the connection tester's wait for a reconnect. A reconnect stops only the background service and
 * moves to WaitForReconnecting.
 */
using Core.Services;
using Core.Sync;
using Sync.Services;

namespace Sync.SyncEngine
{
    public class Offline : BaseState
    {
        private readonly IBackgroundServiceManager _backgroundServiceManager;
        private readonly IInternetConnectionTester _internetConnectionTester;
        private readonly IServiceStopper _serviceStopper;

        public Offline(IInternetConnectionTester internetConnectionTester,
            IBackgroundServiceManager backgroundServiceManager, IServiceStopper serviceStopper)
        {
            _internetConnectionTester = internetConnectionTester;
            _backgroundServiceManager = backgroundServiceManager;
            _serviceStopper = serviceStopper;

            SelfState = SyncState.Offline;
        }

        public override SyncState Cancel()
        {
            return LeaveBeforeReconnected(SyncState.Idle);
        }

        public override SyncState Pause()
        {
            // The services stay stopped while paused; Paused starts them again with the next start.
            _serviceStopper.StopBackgroundAndFileWatcherService();
            _internetConnectionTester.CancelWaitingForReconnect();
            return SyncState.WaitForPause;
        }
        /// <summary>
        /// Cancels the reconnect wait and then leaves. Cancel uses this to go to the given state.
        /// </summary>
        private SyncState LeaveBeforeReconnected(SyncState nextState)
        {
            _internetConnectionTester.CancelWaitingForReconnect();
            return Leave(nextState);
        }

        /// <summary>
        /// Background services are started on this way out, so the state reached through it has
        /// them running again.
        /// </summary>
        private SyncState Leave(SyncState nextState)
        {
            _backgroundServiceManager.StartServices();
            return nextState;
        }

        /// <summary>
        /// Makes the same calls as Pause but moves straight to Suspended instead of WaitForPause.
        /// </summary>
        public override SyncState Suspend()
        {
            _serviceStopper.StopBackgroundAndFileWatcherService();
            _internetConnectionTester.CancelWaitingForReconnect();
            return SyncState.Suspended;
        }

        public override SyncState Disable()
        {
            _serviceStopper.StopBackgroundServiceAndStorageService();
            _internetConnectionTester.CancelWaitingForReconnect();
            return SyncState.WaitForDisabled;
        }
        
        public override SyncState OnReconnect()
        {
            // Only background services are stopped here before WaitForReconnecting; the storage
            // service and file watcher stay as they are.
            _serviceStopper.StopBackgroundService();
            return SyncState.WaitForReconnecting;
        }
    }
}
