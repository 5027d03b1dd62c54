/*
 * Handles the sync engine while the API is unreachable. A reconnect starts a fresh sync run, while
 * Suspend and Disable stop services and the timed API check. Any other trigger falls back to
 * BaseState and leaves the state unchanged. The returned SyncState tells the machine which state
 * to enter next.
 */
using Core.Services;
using Core.Sync;
using Sync.Services;

namespace Sync.SyncEngine
{
    public class ApiNotAvailable : BaseState
    {
        private readonly IBackgroundServiceManager _backgroundServiceManager;
        private readonly IServiceStopper _serviceStopper;
        private readonly ISyncErrorController _syncErrorController;
        private readonly ISyncRun _syncRun;
        private readonly ISyncSessionFactory _syncSessionFactory;
        private readonly ITimedApiAvailableCheck _timedApiAvailableCheck;

        public ApiNotAvailable(ISyncRun syncRun, ISyncErrorController syncErrorController, ISyncSessionFactory syncSessionFactory,
            IBackgroundServiceManager backgroundServiceManager, ITimedApiAvailableCheck timedApiAvailableCheck, IServiceStopper serviceStopper)
        {
            _syncRun = syncRun;
            _syncErrorController = syncErrorController;
            _syncSessionFactory = syncSessionFactory;
            _backgroundServiceManager = backgroundServiceManager;
            _timedApiAvailableCheck = timedApiAvailableCheck;
            _serviceStopper = serviceStopper;

            SelfState = SyncState.ApiNotAvailable;
        }

        /// <summary>
        /// Both exit paths stop the testing timer as well as the services, so no timed API check is
        /// left active once this state is left.
        /// </summary>
        public override SyncState Suspend()
        {
            _serviceStopper.StopBackgroundAndFileWatcherService();
            _timedApiAvailableCheck.StopTestingTimer();
            return SyncState.Suspended;
        }

        public override SyncState Disable()
        {
            _serviceStopper.StopBackgroundServiceAndStorageService();
            _timedApiAvailableCheck.StopTestingTimer();
            return SyncState.WaitForDisabled;
        }

        public override SyncState OnReconnect()
        {
            return StartSync();
        }

        /// <summary>
        /// A new session is handed to both the machine and the run before the run starts. Errors
        /// are reset first so the new run begins with none recorded. Background services are
        /// started only after the run.
        /// </summary>
        private SyncState StartSync()
        {
            UpdateSession();
            _syncErrorController.ResetErrors();
            _syncRun.Start();
            _backgroundServiceManager.StartServices();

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
