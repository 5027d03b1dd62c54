/*
 * Tests paging in DirInfoProvider against a fake API, and the sync database on a real SQLite file
 * in a temporary folder. The database checks cover recursive hash invalidation up the parent
 * chain, recursive deletion of subtrees that keeps chosen children, and subscription inserts.
 */
using Common.Adapter;
using Common.Adapter.PathTooLongValidator;
using Common.DB.Models;
using Common.Logging;
using Common.Services.AppService;
using Common.UserManagement;
using Core.API;
using Core.DB;
using Pririnor.Tests.Common;
using SQLite.DatabaseAdapter;
using Xunit;

namespace Pririnor.Tests.Core;

public class DirInfoAndDbTests
{
    [Fact]
    public async Task A_listing_is_read_page_by_page_until_a_short_page_without_repeats()
    {
        // With a page size of 2 the provider asks for offset 0, then 2, then 4. Page 2 repeats b,
        // which is dropped from the merged list, and the one-item page at offset 4 ends the
        // listing.
        var pages = new Dictionary<uint, string[]> { [0] = ["a", "b"], [2] = ["b", "c"], [4] = ["d"] };
        var asked = new List<(uint, bool)>();
        Func<BaseMethod<GetDirInfoResponse>, Task<GetDirInfoResponse>> execute = m =>
        {
            var page = (GetDirInfoByPid)m;
            asked.Add((page.Offset, page.FoldersOnly));
            return Task.FromResult(new GetDirInfoResponse
                { Id = "dir", Members = pages[page.Offset].Select(id => new DirMember { Id = id }).ToArray() });
        };
        // The fake executor serves pages by offset and records each request's offset and
        // folders-only flag.
        var provider = new DirInfoProvider(Fake.Of<IBaseApiService>(new Dictionary<string, object> { ["ExecuteWithAccessTokenAsync"] = execute }),
            Fake.Of<IApiServiceConfig>(new Dictionary<string, object> { ["GetDirInfoMaxPageSize"] = 2u }));

        var listing = await provider.GetDirInfoByPid("dir", foldersOnly: true);

        Assert.Equal(["a", "b", "c", "d"], listing.Members.Select(m => m.Id));
        Assert.Equal([(0u, true), (2u, true), (4u, true)], asked);
    }

    [Fact]
    public void The_sync_db_deletes_subtrees_and_invalidates_hashes_up_to_the_root()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // The current user's account is acc, and a folder of that name is created before the
        // database is opened.
        Directory.CreateDirectory(Path.Combine(folder, "acc"));
        var manager = new SyncDbConnectionManager(
            Fake.Of<IUserCache>(new Dictionary<string, object> { ["GetCurrentUser"] = (Func<InMemoryUser>)(() => new InMemoryUser { Account = "acc" }) }),
            Fake.Of<IAppService>(new Dictionary<string, object> { ["LocalApplicationDataRepositoriesFolderPath"] = folder }),
            new SQLiteNetDatabaseConnectionFactory(), new PathAdapter(new PathTooLongValidator()));
        var locker = new SyncDbLockerService();
        var db = new SyncDbContext(Fake.Of<ILogger>(), locker, manager, Fake.Of<IFile>());
        db.InitializeDatabase();

        // Each member gets Chash h, its own name as pid and the parent's database id, which Insert
        // has filled in by the time a child is made.
        LocalMember Local(string name, LocalMember parent) { var m = new LocalMember { Name = name, Chash = "h", ParentId = parent?.Id, Pid = name }; db.Insert(m); return m; }
        var root = Local("root", null);
        var key = Local("key", root);
        var overflow = Local("overflow", root);
        var folderA = Local("a", root);
        var fileA = Local("a1", folderA);
        Local("k1", key);
        Local("b", root);

        // Invalidating a1 clears the hash of a1 and of every ancestor up to root, but not of
        // siblings such as key or b.
        db.InvalidateChashesRecursivelyInLocalMember([fileA]);
        Assert.Equal(["root", "a", "a1"], manager.Connection().Table<LocalMember>().ToList().Where(m => m.Chash == null).Select(m => m.Name));

        // All descendants of root are removed except the listed ids. The kept key still loses its
        // own child k1, so only root, key and overflow remain.
        db.DeleteLocalMemberChildrenRecursively(root.Id, key.Id, overflow.Id);
        Assert.Equal(["root", "key", "overflow"], manager.Connection().Table<LocalMember>().ToList().Select(m => m.Name));
        Assert.Equal(["key", "overflow"], db.GetByParentId(root.Id).Select(m => m.Name));

        void Cloud(string pid, string parentPid) => db.Insert(new CloudMember { Pid = pid, ParentPid = parentPid });
        Cloud("r", null); Cloud("x", "r"); Cloud("y", "x"); Cloud("k", "r"); Cloud("k'", "k");
        // The same holds for cloud rows by pid: x, its child y and k's child k' go, leaving r and
        // k.
        db.DeleteCloudMemberChildrenRecursively("r", keyPid: "k");
        Assert.Equal(["r", "k"], manager.Connection().Table<CloudMember>().ToList().Select(m => m.Pid));

        var subscriptions = new SubscriptionRepository(Fake.Of<ILogger>(), locker, manager, Fake.Of<IFile>());
        // An empty pid is refused with ArgumentException, while a pid containing an apostrophe is
        // stored and found again.
        Assert.Throws<ArgumentException>(() => subscriptions.InsertAllIfNotExists([new Subscription { Pid = "" }]));
        subscriptions.InsertAllIfNotExists([new Subscription { Pid = "O'Neil", LocalMemberId = root.Id }]);
        Assert.Equal(root.Id, subscriptions.GetByPids(["O'Neil"]).Single().LocalMemberId);
        // The connection is disposed before the folder holding the database file is removed.
        manager.Dispose();
        Directory.Delete(folder, true);
    }
}
