/*
 * Each test calls Pass with a change to a baseline in which the local record, the cloud record and
 * the server member of a.txt all agree. Pass then runs the step before and the step after the
 * children, and the test compares the names the fakes wrote into _ops, in order. Only the rename
 * services, the metadata strategy, the transfer services, the conflict solver and the store's
 * writes record anything, so an empty list means the pass found nothing to do. The last test runs
 * the range download over a real temporary file instead.
 */
using Common.Adapter;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Core.Services;
using Crypt;
using Pririnor.Tests.Common;
using Sync.Persistence;
using Sync.Services;
using Sync.Services.SyncWorkerService;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;
using Sync.SyncEngine;
using Sync.SyncTemplates;
using Xunit;

namespace Pririnor.Tests.Sync;

/// <summary>
/// The first sync pass as SyncIoCConfig joins it (SyncStep1Service over NhashPidService,
/// SizeChashService, SizeChashFileService and their comparers): a file's local record, its last
/// synced cloud record and the server's member decide which operation runs. The operations are
/// fakes that write down their name.
/// </summary>
public class SyncDecisionTests
{
    private readonly List<string> _ops = [];

    /// <summary>
    /// Builds every fake and record anew on each call, and clears _ops first, so nothing from one
    /// case reaches the next.
    /// </summary>
    private async Task<(SyncStep1Result Pre, SyncStep1Result Post, SyncPassWorkItem Item)> Pass(Action<SyncPassWorkItem> change)
    {
        _ops.Clear();
        // Local parent ids map to folder pids: 1 is P, the parent that the cloud record and the
        // server member name, and 3 is Q, so setting ParentId to 3 turns the local side into a
        // move.
        var parents = new Dictionary<long, LocalMember> { [1] = new() { Id = 1, Pid = "P", IsFolder = true }, [3] = new() { Id = 3, Pid = "Q", IsFolder = true } };
        var item = new SyncPassWorkItem
        {
            LocalMember = new LocalMember { Id = 2, ParentId = 1, Pid = "F", Name = "a.txt", Nhash = "n1", Chash = "c1", Size = 5 },
            CloudMember = new CloudMember { Id = 2, ParentPid = "P", Pid = "F", Name = "a.txt", Nhash = "n1", Chash = "c1", Size = 5 },
            ApiMember = new ApiMember { ParentPid = "P", Pid = "F", Name = "a.txt", LocalName = "a.txt", Nhash = "n1", Chash = "c1", Size = 5 }
        };
        change(item);
        var cloud = new Dictionary<string, CloudMember> { ["P"] = new() { Pid = "P", IsFolder = true }, ["F"] = item.CloudMember };

        Func<SyncPassWorkItem, Task<SyncOperationResult>> Op(string name) => _ => { _ops.Add(name); return Task.FromResult(new SyncOperationResult()); };
        T With<T>(string member, Delegate does) where T : class => Fake.Of<T>(new Dictionary<string, object> { [member] = does });
        // FindLocalByPid always answers with the item's local record, which is null when a case
        // removed it. Update writes the cloud record's hash into _ops, which is how the
        // same-content case shows up as "record c4".
        var store = Fake.Of<ISyncDataStore>(new Dictionary<string, object>
        {
            ["FindCloudByPid"] = (Func<string, CloudMember>)(pid => cloud.GetValueOrDefault(pid ?? "")),
            ["FindLocalByPid"] = (Func<string, LocalMember>)(_ => item.LocalMember),
            ["Update"] = (Action<CloudMember>)(c => _ops.Add("record " + c.Chash)),
            ["DeleteCloudById"] = (Action<long>)(_ => _ops.Add("forget cloud record"))
        });
        var events = Fake.Of<ISyncEventManager>();
        var logger = Fake.Of<ILogger>();
        var metadata = With<ISyncMetadataStrategy>("SyncMetadataForR2LRenameMove",
            (Func<SyncPassWorkItem, long, Task>)((_, _) => { _ops.Add("metadata"); return Task.CompletedTask; }));
        // Both rename services answer RenameMove through Op, so the name that lands in _ops shows
        // on which side the rename was done.
        var nhashPid = new NhashPidService(With<IRenameMoveRemotelyService>("RenameMove", Op("rename remotely")),
            With<IRenameMoveLocallyService>("RenameMove", Op("rename locally")), new NhashAndParentComparer(store),
            With<ISyncStrategyFactory>("GetSyncMetadataStrategy", (Func<ApiMember, ISyncMetadataStrategy>)(_ => metadata)));
        var sizeChashFile = new SizeChashFileService(logger, store, Fake.Of<IShellItemService>(),
            With<IRemoteToLocalService>("UpdateFileLocally", (Func<ApiMember, LocalMember, CloudMember, CancellationToken, Task>)((_, _, _, _) => { _ops.Add("download"); return Task.CompletedTask; })),
            With<ILocalToRemoteService>("UpdateFileRemotely", (Func<SyncPassWorkItem, CancellationToken, Task>)((_, _) => { _ops.Add("upload"); return Task.CompletedTask; })),
            Fake.Of<IHashSyncService>(), events, Fake.Of<ISyncErrorController>(), Fake.Of<IWebExceptionAnalyzer>(),
            new SizeAndChashComparer(Fake.Of<IContentEncryptor>()),
            With<IConflictSolver>("RenameAndTriggerL2RCreation", (Action<LocalMember>)(l => _ops.Add("conflict copy of " + l.Name))));
        // GetLocalMemberParent indexes parents directly, so a ParentId other than 1 or 3 would
        // throw KeyNotFoundException.
        var step1 = new SyncStep1Service(logger,
            With<ISyncWorkerService>("GetLocalMemberParent", (Func<long?, LocalMember>)(id => parents[id!.Value])),
            store, nhashPid, new SizeChashService(logger, sizeChashFile), events);

        var pre = await step1.PreChildrenSyncStep(CancellationToken.None, item);
        var post = await step1.PostChildrenSyncSteps(CancellationToken.None, item);
        return (pre, post, item);
    }

    [Fact]
    public async Task Content_hashes_decide_between_nothing_upload_download_a_record_update_and_a_conflict_copy()
    {
        await Pass(_ => { });
        Assert.Empty(_ops);

        // Only the local hash and size moved away from the cloud record, so the change is local
        // and the file goes up.
        await Pass(i => (i.LocalMember.Chash, i.LocalMember.Size) = ("c2", 6));
        Assert.Equal(["upload"], _ops);

        // Only the server's hash moved, so the file comes down.
        await Pass(i => i.ApiMember.Chash = "c3");
        Assert.Equal(["download"], _ops);

        // Both sides changed to the same content: no transfer, the cloud record takes the server's hash.
        await Pass(i => i.LocalMember.Chash = i.ApiMember.Chash = "c4");
        Assert.Equal(["record c4"], _ops);

        // Local c2 and server c3 differ from each other and from the recorded c1, so the local
        // file is set aside and the post step returns SkipStep.
        var (_, post, _) = await Pass(i => (i.LocalMember.Chash, i.ApiMember.Chash) = ("c2", "c3"));
        Assert.Equal(["conflict copy of a.txt"], _ops);
        Assert.Equal(SyncStep1Result.SkipStep, post);

        // An interrupted download resumes before any comparison, even though the file changed locally.
        await Pass(i => (i.CloudMember.PendingTransferState, i.LocalMember.Chash) = (PendingTransferState.Download, "c2"));
        Assert.Equal(["download"], _ops);
    }

    [Fact]
    public async Task Names_parents_and_deletions_decide_where_a_rename_or_move_is_done()
    {
        // Only the server's name hash changed, so the rename is done on disk.
        await Pass(i => (i.ApiMember.Nhash, i.ApiMember.Name, i.ApiMember.LocalName) = ("n2", "b.txt", "b.txt"));
        Assert.Equal(["rename locally"], _ops);

        await Pass(i => (i.LocalMember.Nhash, i.LocalMember.Name) = ("n2", "b.txt"));
        Assert.Equal(["rename remotely"], _ops);

        // The name is unchanged, but the local parent is now Q while the cloud record still names
        // P, so this is a local move that is sent to the server.
        await Pass(i => i.LocalMember.ParentId = 3);
        Assert.Equal(["rename remotely"], _ops);

        // Renamed on both sides to the same name: only the records follow, the pending flag is cleared.
        var (_, _, item) = await Pass(i =>
        {
            (i.LocalMember.Nhash, i.LocalMember.Name, i.CloudMember.L2RRenameMovePending) = ("n2", "b.txt", true);
            (i.ApiMember.Nhash, i.ApiMember.LocalName) = ("n2", "b.txt");
        });
        Assert.Equal(["metadata"], _ops);
        Assert.False(item.CloudMember.L2RRenameMovePending);

        // Renamed on both sides differently: the server's name wins.
        await Pass(i => (i.LocalMember.Nhash, i.LocalMember.Name, i.ApiMember.Nhash, i.ApiMember.LocalName) = ("n2", "b.txt", "n3", "c.txt"));
        Assert.Equal(["rename locally"], _ops);

        // With no local record while the cloud record and the server still agree, the pre step
        // returns DeleteMemberLocallyAfterRecursion and records no operation.
        var (pre, _, _) = await Pass(i => i.LocalMember = null);
        Assert.Equal(SyncStep1Result.DeleteMemberLocallyAfterRecursion, pre);
        Assert.Empty(_ops);

        // Deleted locally but changed on the server: the cloud record goes, so the server's file comes back.
        (pre, _, item) = await Pass(i => (i.LocalMember, i.ApiMember.Chash) = (null, "c3"));
        Assert.Equal((SyncStep1Result.Continue, true), (pre, item.SyncOperationResult.IsMemberModified));
        Assert.Equal(["forget cloud record"], _ops);
    }

    /// <summary>
    /// A changed file comes down in ranges: a block that became zeros within the old size is
    /// zeroed in place, and the blocks after it are still downloaded.
    /// </summary>
    [Fact]
    public async Task A_zeroed_block_does_not_end_the_download_of_the_blocks_after_it()
    {
        // The file holds eight bytes, aaaa as the first block and bbbb as the second, matching the
        // two four-byte patches.
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "aaaabbbb");
        // The first patch's remote hash equals what GetEmptyHashString returns, which marks that
        // block as zeros. The second patch names another hash, so it is fetched with
        // DownloadRange, which always returns cccc here.
        var patches = new List<Patch> { new() { Offset = 0, Subsize = 4, RemoteChash = "empty" }, new() { Offset = 4, Subsize = 4, RemoteChash = "c2" } };
        var service = new R2LPatchService(
            Fake.Of<ISyncDownloadService>(new Dictionary<string, object> { ["DownloadRange"] = (Func<CancellationToken, string, long, long, Task<byte[]>>)((_, _, _, _) => Task.FromResult("cccc"u8.ToArray())) }),
            Fake.Of<IHashSyncService>(new Dictionary<string, object> { ["GetEmptyHashString"] = "empty" }),
            Fake.Of<ISyncDataStore>(new Dictionary<string, object> { ["FindLocalById"] = (Func<long, LocalMember>)(_ => new LocalMember()) }),
            Fake.Of<IR2LPatchProvider>(new Dictionary<string, object> { ["GetPatchesToDownload"] = (Func<IFileStream, string, string, ulong, CancellationToken, Task<List<Patch>>>)((_, _, _, _, _) => Task.FromResult(patches)) }));

        using (var file = new FileStreamAdapter(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            await service.SyncRegionR2L(file, "F", 2, 8, 8, "c", DateTime.UtcNow, CancellationToken.None);
        }

        // Zeros in the first block and the downloaded bytes in the second show that both patches
        // were applied.
        Assert.Equal("\0\0\0\0cccc", File.ReadAllText(path));
        File.Delete(path);
    }
}
