/*
 * Configures the base manager for a per-user file named notification.db, so each account's copy
 * sits in its own subfolder.
 */
using Common.Adapter;
using Common.Services.AppService;
using Common.UserManagement;
using SQLite.DatabaseAdapter;

namespace Core.DB;

public class NotificationDbConnectionManager : DbConnectionManager, INotificationDbConnectionManager
{
    public NotificationDbConnectionManager(IUserCache userCache, IAppService appService,
        IDatabaseConnectionFactory databaseConnectionFactory, IPath path) : base(userCache,
        appService, "notification.db", true, databaseConnectionFactory, path)
    {
    }
}
