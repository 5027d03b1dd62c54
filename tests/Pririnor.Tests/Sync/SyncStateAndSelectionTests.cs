using Common.Adapter;
using Common.Adapter.PathTooLongValidator;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Common.Services.NativeMethodsService;
using Core.Services;
using Core.Sync;
using Pririnor.Tests.Common;
using Sync.Persistence;
using Sync.Services;
using Sync.Synchronization;
using Sync.SyncEngine;
using Xunit;

namespace Pririnor.Tests.Sync;

public class SyncStateAndSelectionTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("selection").FullName;

    public void Dispose() => Directory.Delete(_root, true);

    /// <summary>
    /// A sync run that meets an unavailable API waits for its services to stop, then enters
    /// ApiNotAvailable and starts the timed check that reports the API back.
    /// </summary>
    [Fact]
    public void Once_the_services_stopped_the_sync_waits_for_the_api_with_the_timed_check_running()
    {
        var started = false;
        var check = Fake.Of<ITimedApiAvailableCheck>(new Dictionary<string, object> { ["StartTestingTimer"] = (Action)(() => started = true) });
        var task = Fake.Of<ITask>(new Dictionary<string, object> { ["Run"] = (Func<Action, Task>)(action => { action(); return Task.CompletedTask; }) });

        Assert.Equal(SyncState.ApiNotAvailable, new WaitForApiNotAvailable(check, task).OnServicesStopped());
        Assert.True(started);
    }

    /// <summary>A pause while offline leaves the services stopped; Paused starts them with the next start.</summary>
    [Fact]
    public void A_pause_while_offline_leaves_the_services_stopped()
    {
        var started = false;
        var services = Fake.Of<IBackgroundServiceManager>(new Dictionary<string, object> { ["StartServices"] = (Action)(() => started = true) });

        Assert.Equal(SyncState.WaitForPause, new Offline(Fake.Of<IInternetConnectionTester>(), services, Fake.Of<IServiceStopper>()).Pause());
        Assert.False(started);
    }

    /// <summary>
    /// Files of a folder that gets unchecked leave the sync folder: one changed since its last sync
    /// goes to the safety copy, one as synced is deleted.
    /// </summary>
    [Fact]
    public void An_unchecked_folder_keeps_only_its_changed_files_in_the_safety_copy()
    {
        var cloud = new Dictionary<string, CloudMember> { ["p1"] = new() { Pid = "p1", Chash = "c1" }, ["p2"] = new() { Pid = "p2", Chash = "old" } };
        var files = new[] { new LocalMember { Id = 1, Pid = "p1", Name = "synced.txt", Chash = "c1", SubscriptionType = SubscriptionType.Checked },
            new LocalMember { Id = 2, Pid = "p2", Name = "changed.txt", Chash = "new", SubscriptionType = SubscriptionType.Checked } };
        var store = Fake.Of<ISyncDataStore>(new Dictionary<string, object>
        {
            ["FindCloudByPid"] = (Func<string, CloudMember>)(pid => cloud[pid]),
            ["FindLocalById"] = (Func<long, LocalMember>)(id => files[id - 1])
        });
        var io = new SafeIoService(Fake.Of<IPathTooLongValidator>(), Fake.Of<INativeMethodsService>(), Fake.Of<ILogger>());
        var service = new FileSubscriptionChangeService(Fake.Of<ILogger>(), store, io, new SubscriptionService(Fake.Of<ILogger>(), null, store, null, null, null), Fake.Of<IMembersToSyncHandler>());
        var folder = Directory.CreateDirectory(Path.Combine(_root, "d1")).FullName;
        var safety = Path.Combine(_root, "d1 (1)");
        var uncheckedFolder = new LocalMember { IsFolder = true, SubscriptionType = SubscriptionType.Unchecked };

        foreach (var file in files)
        {
            File.WriteAllText(Path.Combine(folder, file.Name), file.Name);
            service.HandleSubscriptionTypeChangeOfFile(file, uncheckedFolder, Path.Combine(folder, file.Name), Path.Combine(safety, file.Name));
        }

        Assert.Empty(Directory.GetFiles(folder));
        Assert.Equal(["changed.txt"], Directory.GetFiles(safety).Select(Path.GetFileName));
    }
}
