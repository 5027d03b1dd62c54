/*
 * Supplies the connection manager for a per-user SQLite database file named multifolder.db by
 * passing that file name and the per-user flag to the shared DbConnectionManager base. The marker
 * interface lets the container inject this manager specifically.
 */
using Common.Adapter;
using Common.Services.AppService;
using Common.UserManagement;
using Core.DB;
using SQLite.DatabaseAdapter;

namespace MultifolderFeature.Common.DB
{
    public interface IMultifolderDbConnectionManager : IDbConnectionManager { }

    /// <summary>
    /// Per-user "multifolder.db" database.
    /// </summary>
    public class MultifolderDbConnectionManager : DbConnectionManager, IMultifolderDbConnectionManager
    {
        public MultifolderDbConnectionManager(IUserCache userCache, IAppService appService, IDatabaseConnectionFactory databaseConnectionFactory, IPath path) 
        : base (userCache, appService, "multifolder.db", perUser: true, databaseConnectionFactory, path) { }
    }
}
