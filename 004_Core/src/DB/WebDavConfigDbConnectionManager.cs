/*
 * Configures the base manager for webDavConfig.db, a single file shared by all accounts directly
 * in the repositories folder.
 */
using Common.Adapter;
using Common.Services.AppService;
using Common.UserManagement;
using SQLite.DatabaseAdapter;

namespace Core.DB;

public class WebDavConfigDbConnectionManager : DbConnectionManager, IWebDavConfigDbConnectionManager
{
    public WebDavConfigDbConnectionManager(IUserCache userCache, IAppService appService,
        IDatabaseConnectionFactory databaseConnectionFactory, IPath path) : base(userCache,
        appService, "webDavConfig.db", false, databaseConnectionFactory, path)
    {
    }
}
