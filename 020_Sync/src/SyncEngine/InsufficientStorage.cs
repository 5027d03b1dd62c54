/*
 * Handles the state entered when storage runs short. Only Start, a user permission change and
 * Disable are acted on; any other trigger leaves the state as it is. Starting again brings back
 * background services and the file watcher, together with a new session and run.
 */
using Core.Sync;
using Sync.Services;
using Sync.Synchronization.SyncEngine;
using ISyncEventManager = Sync.Synchronization.SyncEngine.ISyncEventManager;

namespace Sync.SyncEngine
{
    public class InsufficientStorage : BaseState
    {
        private readonly IBackgroundServiceManager _backgroundServiceManager;
        private readonly IServiceStopper _serviceStopper;
        private readonly IStorageService _storageService;
        private readonly ISyncErrorController _syncErrorController;
        private readonly ISyncEventManager _syncEventManager;
        private readonly ISyncRun _syncRun;
        private readonly ISyncSessionFactory _syncSessionFactory;

        public InsufficientStorage(IBackgroundServiceManager backgroundServiceManager, IStorageService storageService,
            ISyncSessionFactory syncSessionFactory, ISyncErrorController syncErrorController,
            ISyncEventManager syncEventManager, ISyncRun syncRun, IServiceStopper serviceStopper)
        {
            _backgroundServiceManager = backgroundServiceManager;
            _storageService = storageService;
            _syncSessionFactory = syncSessionFactory;
            _syncErrorController = syncErrorController;
            _syncEventManager = syncEventManager;
            _syncRun = syncRun;
            _serviceStopper = serviceStopper;

            SelfState = SyncState.InsufficientStorage;
        }

        public override SyncState Start()
        {
            return StartSync();
        }

        public override SyncState Disable()
        {
            _serviceStopper.StopBackgroundServiceAndStorageService();
            return SyncState.WaitForDisabled;
        }

        /// <summary>
        /// Marks the ACL change on the run before restarting, so the new run takes it into account.
        /// </summary>
        public override SyncState OnUserPermissionsChanged()
        {
            _syncRun.UserAclChanged = true;
            return StartSync();
        }

        /// <summary>
        /// The session is set first so the run has it, then services and the file watcher are
        /// started. Errors are cleared just before the run starts. The method returns Running
        /// whatever those calls do, unless one of them throws.
        /// </summary>
        private SyncState StartSync()
        {
            UpdateSession();
            _backgroundServiceManager.StartServices();
            _storageService.StartFileWatcher();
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
