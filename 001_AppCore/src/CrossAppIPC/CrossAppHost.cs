/*
 * Handles cross-app requests, each acting on the current user from the user cache. Opening the
 * sync folder happens only for a logged-in user with a non-empty sync folder path. Login and
 * camera-upload requests without a logged-in user reinitialize the session, but only once the
 * initial start is done. EnsureUiIsRunning restarts the UI only when its process isn't running.
 * Any exception from opening the folder or starting the upload is swallowed.
 */
using Common.UserManagement;
using Core.Services;
using System;
using App.Core.CameraUpload;
using App.Core.HubCommunication.LifetimeManagement;
using App.Core.HubCommunication.LifetimeManagement.UiProcessChecker;
using App.Core.Services;

namespace App.Core.CrossAppIPC
{
    public class CrossAppHost : ICrossAppHost
    {
        private readonly IUserCache _userCache;
        private readonly IExplorerAgentService _explorerAgentService;
        private readonly ISession _session;
        private readonly ICameraUploadUIManager _cameraUploadUiManager;
        private readonly IUiProcessChecker _uiProcessChecker;
        private readonly IUxLifetimeWatcher _uxLifetimeWatcher;
        private readonly IUxConnectionsCoordinator _uxConnectionsCoordinator;

        public CrossAppHost(
            IUserCache userCache, IExplorerAgentService explorerAgentService, ICameraUploadUIManager cameraUploadUiManager,
            ISession session, IUiProcessChecker uiProcessChecker, IUxLifetimeWatcher uxLifetimeWatcher,
            IUxConnectionsCoordinator uxConnectionsCoordinator
            )
        {
            _userCache = userCache;
            _explorerAgentService = explorerAgentService;
            _cameraUploadUiManager = cameraUploadUiManager;
            _session = session;
            _uiProcessChecker = uiProcessChecker;
            _uxLifetimeWatcher = uxLifetimeWatcher;
            _uxConnectionsCoordinator = uxConnectionsCoordinator;
        }

        public void OpenDiskIfPossible()
        {
            var user = _userCache.GetCurrentUser();
            // A null user, a logged-out user or an empty sync folder path all end the request
            // without any action.
            if ((user == null) || (!user.IsLoggedIn) || string.IsNullOrEmpty(user.SyncFolderPath))
                return;

            try
            {
                _explorerAgentService.Start(user.SyncFolderPath);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public void OpenLoginIfNeeded()
        {
            var user = _userCache.GetCurrentUser();
            // A logged-in user needs nothing. Otherwise the session is reinitialized, subject to
            // the initial-start check.
            if ((user == null) || (!user.IsLoggedIn))
                ReinitializeSession();
        }

        public void EnsureUiIsRunning()
        {
            if (_uiProcessChecker.IsUiProcessRunning())
                return;
            // The lifetime watcher is stopped before the restart and is not started again here.
            _uxLifetimeWatcher.StopWatching();
            _uxConnectionsCoordinator.RestartUi();
        }

        public void StartCameraUpload(string[] applicationArgs)
        {
            var user = _userCache.GetCurrentUser();

            try
            {
                // Camera upload begins only for a logged-in user. Otherwise this falls back to
                // reinitializing the session.
                if (user != null && user.IsLoggedIn)
                {
                    _cameraUploadUiManager.TryBeginCameraUploadProcess(applicationArgs);
                }
                else
                {
                    ReinitializeSession();
                }
            }
            catch (Exception)
            { }
        }

        private void ReinitializeSession()
        {
            // Before the initial start is done, this does nothing.
            if (_session.IsInitialStartDone)
                _session.Initialize();
        }
    }
}
