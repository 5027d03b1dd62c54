/*
 * Builds a container from the common, core and sync registrations plus fakes for the host, and
 * installs it as the static IoCContainer.Container. It then initializes the sync and crypt
 * databases and seeds a store with a root, the folder docs and the file a.txt inside it. The tests
 * check the store through its own queries, through a second store that reads the same file back,
 * and through Rows, which reads sync.db directly. Dispose tears down the container and the folder,
 * so each test starts from the same seeded three-member tree.
 */
using Autofac;
using Common.DB.Models;
using Common.Enumerations;
using Common.Infrastructure;
using Common.IoC;
using Common.Logging;
using Common.Services;
using Common.Services.AppService;
using Common.UserManagement;
using Core.DB;
using Core.Infrastructure;
using Core.Sync;
using Pririnor.Tests.Common;
using Sync.Infrastructure;
using Sync.MultifolderInterfaces;
using Sync.Persistence;
using Sync.Persistence.DataTransferObjects;
using Sync.Persistence.Exceptions;
using Sync.Services;
using Sync.Synchronization.SyncEngine;
using Sync.SyncEngine;
using Xunit;

namespace Pririnor.Tests.Sync;

/// <summary>
/// The sync's store (SyncDataStore, its commands and queries, its member graph) over a real
/// sync.db in a temporary folder, and the conflict solver that renames on disk and in the store;
/// the services come from the common, core and sync registrations, the host's parts are fakes.
/// </summary>
[Collection("IoCContainer")]
public sealed class SyncStoreTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private readonly string _syncFolder;
    private readonly SyncDataStore _store;

    /// <summary>
    /// The static container is set before the first IoCContainer.Resolve call, because those calls
    /// read it, and the store is initialized before the seed commands run.
    /// </summary>
    public SyncStoreTests()
    {
        _syncFolder = Directory.CreateDirectory(Path.Combine(_folder, "sync")).FullName;
        // The acc folder matches the user's Account set below, and Rows opens sync.db inside it to
        // read back what the store wrote.
        Directory.CreateDirectory(Path.Combine(_folder, "acc"));
        var builder = new ContainerBuilder();
        CommonIoCConfig.AddCommonRegistrations(builder);
        CoreIoCConfig.AddCoreRegistrations(builder);
        SyncIoCConfig.AddRegistrations(builder);
        builder.RegisterInstance(Fake.Of<IAppService>(new Dictionary<string, object> { ["LocalApplicationDataRepositoriesFolderPath"] = _folder }));
        builder.RegisterInstance(Fake.Of<ILogger>());
        builder.RegisterInstance(Fake.Of<ISyncFolder>(new Dictionary<string, object> { ["SyncFolderPath"] = _syncFolder }));
        builder.RegisterInstance(Fake.Of<IMultifolderFeatureSyncContext>(new Dictionary<string, object> { ["GetMultifolderLuids"] = new List<string>() }));
        builder.RegisterInstance(Fake.Of<IValidationRuleProvider>());
        builder.RegisterInstance(Fake.Of<global::Core.MultifolderInterfaces.IContainerMovedMemory>());
        // Registered as a single instance, so every resolve from this container returns the store
        // seeded here.
        builder.RegisterType<SyncDataStore>().As<ISyncDataStore>().SingleInstance();
        IoCContainer.Container = builder.Build();
        IoCContainer.Resolve<IUserCache>().SetCurrentUser(new InMemoryUser { Account = "acc", SyncFolderPath = _syncFolder });
        IoCContainer.Resolve<ISyncDbContext>().InitializeDatabase();
        IoCContainer.Resolve<ICryptContainerRepository>().InitializeDatabase();
        _store = (SyncDataStore)IoCContainer.Resolve<ISyncDataStore>();
        _store.Initialize();
        // InsertAsRoot links local id L0 to server pid R. Then docs (pid D) is created under the
        // root and a.txt (pid A) under docs, which gives three local and three cloud records.
        _store.InsertAsRoot("L0", new ApiMember { Pid = "R", Name = "sync", IsFolder = true });
        var root = _store.GetLocalRoot();
        _store.R2LCreatePlainFolder(new MetadataForR2LCreate { LocalMemberParentId = root.Id, ApiMember = Api("D", "R", "docs", true) });
        _store.R2LCreatePlainFile(new MetadataForR2LCreate { LocalMemberParentId = _store.FindLocalByPid("D").Id, ApiMember = Api("A", "D", "a.txt", false) });
    }

    /// <summary>
    /// Hashes are derived from the pid, so pid A carries c-A and n-A, and every member has size 3.
    /// </summary>
    private static ApiMember Api(string pid, string parentPid, string name, bool isFolder) =>
        new() { Pid = pid, ParentPid = parentPid, Name = name, LocalName = name, IsFolder = isFolder, Chash = "c-" + pid, Nhash = "n-" + pid, Size = 3 };

    /// <summary>
    /// Opens a separate connection on each call, so the values come from the file, not from the
    /// store's graph.
    /// </summary>
    private T Rows<T>(string sql)
    {
        using var db = new SQLite.SQLiteConnection(Path.Combine(_folder, "acc", "sync.db"));
        return db.ExecuteScalar<T>(sql);
    }

    [Fact]
    public void Commands_write_the_db_file_and_the_graph_alike_and_a_fresh_store_reads_the_same_tree_back()
    {
        var file = _store.FindLocalByPid("A");
        Assert.Equal(_store.FindLocalByPid("D").Id, file.ParentId);
        Assert.Equal(file.Id, _store.GetEntryByPath(Path.Combine(_syncFolder, "docs", "a.txt")).Id);
        Assert.Equal(["docs"], _store.GetLocalChildrenById(_store.GetLocalRoot().Id).Select(m => m.Name));
        // Created remotely: the cloud record waits for its download, the local hashes stay open till then.
        Assert.Equal(PendingTransferState.Download, _store.FindCloudByPid("A").PendingTransferState);
        Assert.Null(file.Chash);
        Assert.Equal(3L, Rows<long>("select count(*) from LocalMember"));

        var cloud = _store.FindCloudByPid("A");
        // Moves a.txt from docs to the root and renames it to b.txt, changing the local and the
        // cloud record together.
        _store.R2LRenameMovePlainFile(new MetadataForR2LMove
        {
            UpdatedLocalMemberId = file.Id, UpdatedLocalMemberName = "b.txt", UpdatedLocalMemberParentId = _store.GetLocalRoot().Id,
            UpdatedCloudMemberId = cloud.Id, UpdatedCloudMemberName = "b.txt", UpdatedCloudMemberParentPid = "R"
        });

        // A second store over the same services. After ReloadMemberGraph it can only know about
        // the move if the move was written to the file.
        var reread = new SyncDataStore(IoCContainer.Resolve<ISyncDataStoreUtilityFactory>(), IoCContainer.Resolve<ISyncDbLockerService>(),
            Fake.Of<ISyncFolder>(new Dictionary<string, object> { ["SyncFolderPath"] = _syncFolder }), Fake.Of<global::Core.Logging.IMemoryLogger>());
        reread.Initialize();
        reread.ReloadMemberGraph(new SyncRunRootData { ApiRootPath = "/" });
        Assert.Equal("A", reread.GetEntryByPath(Path.Combine(_syncFolder, "b.txt")).Pid);
        Assert.Null(reread.GetEntryByPath(Path.Combine(_syncFolder, "docs", "a.txt")));
        Assert.Equal("R", reread.FindCloudByPid("A").ParentPid);
        Assert.Equal(["b.txt", "docs"], reread.GetLocalChildrenById(reread.GetLocalRoot().Id).Select(m => m.Name).Order());

        reread.R2LDeletePlainFile(reread.FindLocalByPid("A"));
        Assert.Null(reread.FindCloudByPid("A"));
        // Deleting the file removes its local and cloud rows, which leaves root and docs in both
        // tables.
        Assert.Equal((2L, 2L), (Rows<long>("select count(*) from LocalMember"), Rows<long>("select count(*) from CloudMember")));
    }

    [Fact]
    public void A_command_that_breaks_a_graph_rule_leaves_neither_the_db_file_nor_the_graph_changed()
    {
        var file = _store.FindLocalByPid("A");
        // A copy of the local record under a new name, and the assertions below show that this
        // rename never lands in the file or in the graph.
        var renamed = new LocalMember { Id = file.Id, ParentId = file.ParentId, Pid = "A", Name = "renamed.txt" };
        // The cloud record's pid is taken already: the rows are written first, then the graph refuses.
        Assert.Throws<CloudMemberUniquePidConstraintViolationException>(() =>
            _store.L2RCreatePlainElement(renamed, new CloudMember { Pid = "D", ParentPid = "R", Name = "x" }));

        Assert.Equal("a.txt", _store.FindLocalById(file.Id).Name);
        Assert.Equal("a.txt", Rows<string>($"select Name from LocalMember where Id = {file.Id}"));
        Assert.Equal(3L, Rows<long>("select count(*) from CloudMember"));

        // Nothing of it stays open either: the next command is written on its own.
        var docs = _store.FindLocalByPid("D");
        docs.Name = "papers";
        _store.Update(docs);
        // Reading the new name from the file shows that this write was not held back by the
        // refused command.
        Assert.Equal("papers", Rows<string>("select Name from LocalMember where Pid = 'D'"));
    }

    [Fact]
    public void A_conflict_renames_the_file_beside_itself_and_in_the_store_and_a_failed_rename_changes_nothing()
    {
        var solver = IoCContainer.Resolve<IConflictSolver>();
        // Only docs is created on disk, so a.txt does not exist yet and the first RenameToConflict
        // throws with the store left untouched.
        var docs = Directory.CreateDirectory(Path.Combine(_syncFolder, "docs")).FullName;
        Assert.Throws<ConflictSolvingException>(() => solver.RenameToConflict(_store.FindLocalByPid("A"))); // not on disk
        Assert.Equal("a.txt", _store.FindLocalByPid("A").Name);
        Assert.False(_store.FindCloudByPid("A").L2RRenameMovePending);

        File.WriteAllText(Path.Combine(docs, "a.txt"), "mine");
        solver.RenameToConflict(_store.FindLocalByPid("A"));

        var renamed = Path.GetFileName(Directory.GetFiles(docs).Single());
        // The new name is "conflict.", then a timestamp in yyyy-MM-dd HH-mm-ss form, an underscore
        // and the old name, in the same folder.
        Assert.Matches(@"^conflict\.\d{4}-\d\d-\d\d \d\d-\d\d-\d\d_a\.txt$", renamed);
        Assert.Equal("mine", File.ReadAllText(Path.Combine(docs, renamed)));
        Assert.Equal(renamed, _store.FindLocalByPid("A").Name);
        // The new name is still to be sent to the server, also after a restart.
        Assert.True(Rows<bool>("select L2RRenameMovePending from CloudMember where Pid = 'A'"));

        // Swapping the identity onto a synced twin needs an unsynced member of the same name beside it.
        Assert.Throws<ConflictSolvingException>(() => solver.ReplaceLuidOnConflictingLocalMember(_store.FindLocalByPid("A")));
    }

    [Fact]
    public void A_cloud_member_read_changed_and_updated_is_listed_under_its_new_parent_only()
    {
        // Update alone re-files the record: the list for R gains A and the list for D loses it.
        var moved = _store.FindCloudByPid("A");
        moved.ParentPid = "R";
        _store.Update(moved);

        Assert.Contains(_store.GetCloudMembersByParentPid("R"), m => m.Pid == "A");
        Assert.DoesNotContain(_store.GetCloudMembersByParentPid("D"), m => m.Pid == "A");
    }

    /// <summary>
    /// Sets the static container back to null after disposing it, so a later test that reads
    /// IoCContainer.Container does not get this test's disposed container.
    /// </summary>
    public void Dispose()
    {
        IoCContainer.Container.Dispose();
        IoCContainer.Container = null;
        Directory.Delete(_folder, true);
    }
}
