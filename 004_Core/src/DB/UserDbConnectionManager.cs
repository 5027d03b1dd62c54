/*
 * Configures the base manager for user.db, a single file shared by all accounts directly in the
 * repositories folder.
 */
using Common.Adapter;
using Common.Services.AppService;
using Common.UserManagement;
using SQLite.DatabaseAdapter;

namespace Core.DB;

public class UserDbConnectionManager : DbConnectionManager, IUserDbConnectionManager
{
    public UserDbConnectionManager(IUserCache userCache, IAppService appService,
        IDatabaseConnectionFactory databaseConnectionFactory, IPath path) : base(userCache,
        appService, "user.db", false, databaseConnectionFactory, path)
    {
    }
}
