/*
 * Handles the disabled sync state, whose only action is Enable. Enable first checks that the sync
 * folder exists. If it does, Enable starts the services and a new sync run and moves to Running.
 * Otherwise it reports the missing folder, asks the app to restart and stays Disabled.
 */
using Common.Logging;
using Core.Sync;
using Sync.Services;
using Sync.Synchronization.SyncEngine;
using ISyncToAppCommunicator = Sync.IPC.ISyncToAppCommunicator;

namespace Sync.SyncEngine
{
    public class Disabled : BaseState
    {
        private readonly IBackgroundServiceManager _backgroundServiceManager;
        private readonly ILogger _logger;
        private readonly IStorageService _storageService;
        private readonly ISyncErrorController _syncErrorController;
        private readonly ISyncFolder _syncFolder;
        private readonly ISyncRun _syncRun;
        private readonly ISyncSessionFactory _syncSessionFactory;
        private readonly ISyncToAppCommunicator _syncToAppCommunicator;

        public Disabled(IBackgroundServiceManager backgroundServiceManager, IStorageService storageService, ISyncSessionFactory syncSessionFactory, 
            ISyncErrorController syncErrorController, ISyncRun syncRun, ISyncFolder syncFolder,
            ISyncToAppCommunicator syncToAppCommunicator, ILogger logger)
        {
            _backgroundServiceManager = backgroundServiceManager;
            _storageService = storageService;
            _syncSessionFactory = syncSessionFactory;
            _syncErrorController = syncErrorController;
            _syncRun = syncRun;
            _syncFolder = syncFolder;
            _syncToAppCommunicator = syncToAppCommunicator;
            _logger = logger;

            SelfState = SyncState.Disabled;
        }

        public override SyncState Enable()
        {
            // Without a sync folder the state stays Disabled, and no services or run are started.
            if (!_syncFolder.Exists())
            {
                RestartApp();
                return SelfState;
            }

            StartSync();

            return SyncState.Running;
        }

        private void RestartApp()
        {
            _logger.Fatal("SyncFolder does not exist!");
            _syncToAppCommunicator.NotifyUserMustNotDeleteSyncFolder();
            _syncToAppCommunicator.Restart();
        }

        /// <summary>
        /// Background services and the storage service are started before the run. The session is
        /// then created on Machine and that same instance is passed to the run before Start, so the
        /// run and the machine share one session. Errors are reset in between.
        /// </summary>
        private void StartSync()
        {
            _backgroundServiceManager.StartServices();
            _storageService.StartStorageService();
            Machine.Session = _syncSessionFactory.New();
            _syncErrorController.ResetErrors();
            _syncRun.SyncSession = Machine.Session;
            _syncRun.Start();
        }
    }
}
