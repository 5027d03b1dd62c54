/*
 * Handles the paused state, in which background services and the file watcher are stopped. Start
 * resumes with a new session and moves to Running. Disable stops the background and storage
 * services and moves to WaitForDisabled. Every other trigger leaves the state unchanged.
 */
using Core.Sync;
using Sync.Services;
using Sync.Synchronization.SyncEngine;
using ISyncEventManager = Sync.Synchronization.SyncEngine.ISyncEventManager;

namespace Sync.SyncEngine
{
    public class Paused : BaseState
    {
        private readonly IBackgroundServiceManager _backgroundServiceManager;
        private readonly IServiceStopper _serviceStopper;
        private readonly IStorageService _storageService;
        private readonly ISyncErrorController _syncErrorController;
        private readonly ISyncEventManager _syncEventManager;
        private readonly ISyncRun _syncRun;
        private readonly ISyncSessionFactory _syncSessionFactory;

        public Paused(IBackgroundServiceManager backgroundServiceManager, IStorageService storageService,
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

            SelfState = SyncState.Paused;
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
        /// Resuming undoes the pause: background services and the file watcher are started again. A
        /// new session is given to the machine and the run before the run starts, and errors from
        /// before the pause are cleared.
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

        /// <summary>
        /// One new session object is stored both on Machine and on the run, so the two refer to the
        /// same session.
        /// </summary>
        private void UpdateSession()
        {
            var session = _syncSessionFactory.New();
            Machine.Session = session;
            _syncRun.SyncSession = session;
        }
    }
}
