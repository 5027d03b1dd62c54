/*
 * Closes a session's databases in one call by disposing the sync, user, notification and WebDAV
 * config connection managers in that order. It covers more managers than the setup service
 * disposes, and does not touch the multifolder connection.
 */
using Core.DB;

namespace App.Core.Services
{
    public class SessionTearDownService : ISessionTearDownService
    {
        private readonly ISyncDbConnectionManager _syncDbConnectionManager;
        private readonly IUserDbConnectionManager _userDbConnectionManager;
        private readonly INotificationDbConnectionManager _notificationDbConnectionManager;
        private readonly IWebDavConfigDbConnectionManager _webDavConfigDbConnectionManager;

        public SessionTearDownService(
            ISyncDbConnectionManager syncDbConnectionManager,
            IUserDbConnectionManager userDbConnectionManager,
            INotificationDbConnectionManager notificationDbConnectionManager,
            IWebDavConfigDbConnectionManager webDavConfigDbConnectionManager)
        {
            _syncDbConnectionManager = syncDbConnectionManager;
            _userDbConnectionManager = userDbConnectionManager;
            _notificationDbConnectionManager = notificationDbConnectionManager;
            _webDavConfigDbConnectionManager = webDavConfigDbConnectionManager;
        }

        public void DisposeDatabaseConnections()
        {
            // An exception from any Dispose stops the sequence, leaving the later managers
            // undisposed.
            _syncDbConnectionManager.Dispose();
            _userDbConnectionManager.Dispose();
            _notificationDbConnectionManager.Dispose();
            _webDavConfigDbConnectionManager.Dispose();
        }
    }
}
