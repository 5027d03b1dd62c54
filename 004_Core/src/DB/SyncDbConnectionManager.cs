/*
 * Configures the base manager for a per-user file named sync.db, kept in a subfolder named after
 * the current account.
 */
using Common.Adapter;
using Common.Services.AppService;
using Common.UserManagement;
using SQLite.DatabaseAdapter;

namespace Core.DB;

public class SyncDbConnectionManager : DbConnectionManager, ISyncDbConnectionManager
{
    public SyncDbConnectionManager(IUserCache userCache, IAppService appService,
        IDatabaseConnectionFactory databaseConnectionFactory, IPath path) : base(userCache,
        appService, "sync.db", true, databaseConnectionFactory, path)
    {
    }
}
