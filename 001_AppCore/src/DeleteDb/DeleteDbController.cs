/*
 * Handles requests to wipe the current user's local databases. It builds the per-account database
 * paths, logs the user out, deletes the files and restarts the application. Paths take the form
 * <local repositories folder>/<account>/sync.db and <account>/multifolder.db. Both handlers
 * restart the application whether or not a user was logged in and whether or not the deletion
 * succeeded.
 */
using App.Core.Services;
using Common.Adapter;
using Common.Services.AppService;
using Common.Logging;
using Common.UserManagement;
using System;
using Windows.Common.Adapter;
using Core.MultifolderInterfaces;

namespace App.Core.DeleteDb
{
    public class DeleteDbController : IDeleteDbController
    {
        private readonly IAppService _appService;
        private readonly IUserCache _userCache;
        private readonly ISession _session;
        private readonly IApplication _application;
        private readonly IFile _file;
        private readonly IPath _path;
        private readonly ILogger _logger;
        private readonly IMultifolderFeatureContext _multifolderFeatureContext;

        public DeleteDbController(IAppService appService, IUserCache userCache, ISession session,
            IApplication application,
            IFile file, IPath path, ILogger logger, IMultifolderFeatureContext multifolderFeatureContext)
        {
            _appService = appService;
            _userCache = userCache;
            _session = session;
            _application = application;
            _file = file;
            _path = path;
            _logger = logger;
            _multifolderFeatureContext = multifolderFeatureContext;
        }

        public void HandleDeleteDbRequest()
        {
            if (_userCache.TryGetCurrentUser(out var user))
            {
                // The path is taken from the logged-in user's account before logout, and the file
                // is deleted only after the session has been logged out.
                var syncDbPath = GetSyncDbPathBeforeLogout(user.Account);
                LogoutUser();
                DeleteSyncDb(syncDbPath);
            }
            else
            {
                _logger.Info("No user logged in. Can not delete sync db.");
            }

            // The restart runs in both branches, including when no user was found and nothing was
            // deleted.
            _application.Restart();
        }

        public void HandleDeleteLocalUserContextRequest()
        {
            if (_userCache.TryGetCurrentUser(out var user))
            {
                // Multifolder marks are removed while the user is still logged in, before any path
                // is computed or the session ends.
                _multifolderFeatureContext.UnmarkAllMultifolder();
                var syncDbPath = GetSyncDbPathBeforeLogout(user.Account);
                // Both paths are captured before logout, as in HandleDeleteDbRequest, and both
                // files are deleted after it.
                var multifolderDb = MultifolderDbPath(user);
                LogoutUser();
                DeleteSyncDb(syncDbPath);
                DeleteMultifolderDb(multifolderDb);
            }
            else
            {
                _logger.Info("No user logged in. Can not delete databases.");
            }

            _application.Restart();
        }

        private string MultifolderDbPath(InMemoryUser user)
        {
            // Example: for account abc the result is <local repositories
            // folder>/abc/multifolder.db, in the same folder as that account's sync.db.
            return _path.Combine(_appService.LocalApplicationDataRepositoriesFolderPath, user.Account, "multifolder.db");
        }

        private string GetSyncDbPathBeforeLogout(string userAccount)
        {
            return _path.Combine(_appService.LocalApplicationDataRepositoriesFolderPath, userAccount, "sync.db");
        }

        private void LogoutUser()
        {
            _session.Logout("Logout from DeleteDbController");
        }

        /// <summary>
        /// A missing file is skipped without logging. A failed delete is logged and swallowed, so
        /// the caller still goes on to the next deletion and the restart.
        /// </summary>
        private void DeleteSyncDb(string syncDbPath)
        {
            if (_file.Exists(syncDbPath))
            {
                _logger.Info("Delete sync db for path " + syncDbPath);
                try
                {
                    _file.Delete(syncDbPath);
                }
                catch (Exception e)
                {
                    _logger.Error("Could not delete sync db for path " + syncDbPath, e);
                }
            }
        }

        /// <summary>
        /// Same pattern as DeleteSyncDb: skip if absent, and log and swallow any delete failure.
        /// </summary>
        private void DeleteMultifolderDb(string multifolderDb)
        {
            if (_file.Exists(multifolderDb))
            {
                _logger.Info("Delete db for path " + multifolderDb);
                try
                {
                    _file.Delete(multifolderDb);
                }
                catch (Exception e)
                {
                    _logger.Error("Could not delete db for path " + multifolderDb, e);
                }
            }
        }
    }
}
