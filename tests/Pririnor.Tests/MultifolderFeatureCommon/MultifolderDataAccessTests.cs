/*
 * Tests the multifolder data access factory over the app's common registrations and a real
 * multifolder.db under a temporary folder. Each test builds and installs the process-wide
 * container, sets a current user and resolves the factory. Every command and query object runs
 * only when Execute is called. One case walks every query from an empty database through adds, a
 * duplicate, a reconnect and removals. The other starts from a file that is not a database.
 * Dispose closes the connection, clears the container and deletes the folder.
 */
using Autofac;
using Common.Infrastructure;
using Common.IoC;
using Common.Logging;
using Common.Services.AppService;
using Common.UserManagement;
using MultifolderFeature.Common.DataAccess;
using MultifolderFeature.Common.Infrastructure;
using MultifolderFeature.Common.Model;
using Pririnor.Tests.Common;
using SQLite;
using SQLite.Infrastructure;
using Xunit;

namespace Pririnor.Tests.MultifolderFeatureCommon;

/// <summary>
/// The app's multifolder registrations over a real multifolder.db in a temporary folder; the data
/// access factory resolves its commands and queries from the process-wide container.
/// </summary>
[Collection("IoCContainer")]
public sealed class MultifolderDataAccessTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own folder, and Dispose deletes it.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Collects the messages passed to the logger's Error, so a test can require none or exactly
    /// one.
    /// </summary>
    private readonly List<string> _errors = [];
    private readonly IMultifolderDataAccessFactory _data;

    public MultifolderDataAccessTests()
    {
        // The database lives at <folder>/acc/multifolder.db, so the account folder has to exist
        // first.
        Directory.CreateDirectory(Path.Combine(_folder, "acc"));
        var builder = new ContainerBuilder();
        CommonIoCConfig.AddCommonRegistrations(builder);
        SQLiteIoCConfig.AddSQLiteRegistrations(builder);
        MultifolderCommonIoCConfig.AddAppRegistrations(builder);
        builder.RegisterInstance(Fake.Of<IAppService>(new Dictionary<string, object> { ["LocalApplicationDataRepositoriesFolderPath"] = _folder }));
        builder.RegisterInstance(Fake.Of<ILogger>(new Dictionary<string, object> { ["Error"] = (Action<string, Exception>)((m, _) => _errors.Add(m)) }));
        IoCContainer.Container = builder.Build();
        // The home "/home/u" is the base of every remote path, for example "/home/u/Docs".
        IoCContainer.Resolve<IUserCache>().SetCurrentUser(new InMemoryUser { Account = "acc", Home = "/home/u" });
        _data = IoCContainer.Resolve<IMultifolderDataAccessFactory>();
    }

    private string DbPath => Path.Combine(_folder, "acc", "multifolder.db");

    [Fact]
    public void Added_multifolders_are_read_back_through_every_query_and_removed_by_path()
    {
        // Before InitializeDatabase, a query gives an empty result rather than throwing.
        Assert.Empty(_data.AllMultifolders().Execute()); // no table yet
        _data.InitializeDatabase().Execute();
        Assert.True(File.Exists(DbPath));
        Assert.Equal(0, _data.GetMultifolderCount().Execute());
        Assert.Empty(_data.GetMultifolderNamesQuery().Execute());
        Assert.Empty(_data.GetMultifolderRootLuidsQuery().Execute());
        Assert.Empty(_data.MultifolderRootPaths().Execute());
        Assert.Empty(_data.SyncRunRootData().Execute());
        Assert.False(_data.IsMultifolderQuery("/data/Docs").Execute());
        Assert.False(_data.ContainsMultifolderQuery("L1").Execute());
        Assert.False(_data.ContainsApiPathQuery("/home/u/Docs").Execute());
        Assert.Null(_data.PathFromLuidQuery("L1").Execute());

        _data.Add("L1", "/data/Docs", "Docs").Execute();
        _data.Add("L2", "/data/Pic's", "Pic's").Execute();
        // A second add with LUID "L1" is refused with SQLiteException, and the remaining queries
        // still see only two entries.
        Assert.Throws<SQLiteException>(() => _data.Add("L1", "/data/Other", "Other").Execute());
        // The reads that follow come through a fresh connection, so they prove the adds reached
        // the file.
        _data.DisposeConnection().Execute(); // the next call opens a new connection

        Assert.Equal(2, _data.GetMultifolderCount().Execute());
        // Each remote path is the home joined with the folder name, and results come back in
        // insertion order.
        Assert.Equal(["/home/u/Docs", "/home/u/Pic's"], _data.AllMultifolders().Execute().Select(m => m.RemotePath));
        Assert.Equal(["Docs", "Pic's"], _data.GetMultifolderNamesQuery().Execute());
        Assert.Equal(["L1", "L2"], _data.GetMultifolderRootLuidsQuery().Execute());
        Assert.Equal(["/data/Docs", "/data/Pic's"], _data.MultifolderRootPaths().Execute());
        // Index 1 is "L2", the second folder added.
        var root = _data.SyncRunRootData().Execute()[1];
        Assert.Equal(("L2", true, "/data/Pic's", "/home/u/Pic's"), (root.Luid, root.IsMultifolder, root.LocalRootPath, root.ApiRootPath));
        Assert.True(_data.IsMultifolderQuery("/data/Pic's").Execute());
        // The path lookup is case-sensitive: "/data/docs" does not match "/data/Docs".
        Assert.False(_data.IsMultifolderQuery("/data/docs").Execute());
        Assert.True(_data.ContainsMultifolderQuery("L2").Execute());
        Assert.True(_data.ContainsApiPathQuery("/home/u/Pic's").Execute());
        Assert.False(_data.ContainsApiPathQuery("/home/u/Other").Execute());
        Assert.Equal("/data/Pic's", _data.PathFromLuidQuery("L2").Execute());
        var factory = IoCContainer.Resolve<IMultifolderPathItemFactory>();
        Assert.Equal("/data/Pic's", factory.CreateByLuid("L2").SyncFolderPath);
        // An unknown LUID gives a path item that is not initialized, rather than null.
        Assert.False(factory.CreateByLuid("L9").IsInitialized());

        _data.RemoveByPathCommand("/data/Docs").Execute();
        // Removing a path that is not stored runs without an error, as the empty _errors check
        // below shows.
        _data.RemoveByPathCommand("/data/None").Execute();
        Assert.Equal(["L2"], _data.GetMultifolderRootLuidsQuery().Execute());
        Assert.Empty(_errors);
    }

    [Fact]
    public void A_database_file_that_cannot_be_opened_is_logged_and_deleted_so_the_next_start_creates_it()
    {
        // A text file takes the database's place, so opening it fails.
        File.WriteAllText(DbPath, "not a database, just some text that fills the sqlite header");

        // Initializing logs exactly one error and removes the file.
        _data.InitializeDatabase().Execute();
        Assert.Single(_errors);
        Assert.False(File.Exists(DbPath));

        // A second initialization creates a new, working database in the same place.
        _data.InitializeDatabase().Execute();
        _data.Add("L1", "/data/Docs", "Docs").Execute();
        Assert.Equal(1, _data.GetMultifolderCount().Execute());
    }

    public void Dispose()
    {
        // Closes the database connection before the folder with the database file is deleted.
        _data.DisposeConnection().Execute();
        IoCContainer.Container.Dispose();
        IoCContainer.Container = null;
        Directory.Delete(_folder, true);
    }
}
