using Xunit;

namespace Pririnor.Tests.App;

/// <summary>
/// J6 as the user runs it: alice signed in and set up, the team-folder and multifolder hub calls
/// through the UI stand-in, against the run's own storage stand-in, whose files another client
/// changes on its disk.
/// </summary>
[Collection("AppRun")]
public class TeamFolderAndMultifolderTests
{
    private const int SyncMilliseconds = 60000;

    /// <summary>
    /// The switch is refused while the sync runs; with the sync disabled it turns on, and after
    /// EnableSync the team folder comes down and syncs both ways; switched off, it leaves the disk.
    /// </summary>
    [Fact]
    public void A_team_folder_switched_on_comes_down_syncs_and_leaves_when_switched_off()
    {
        using var run = SignedInRun();
        var server = Directory.CreateDirectory(Path.Combine(run.Root, "storage", "files", "Team", "Plans")).Parent!.FullName;
        File.WriteAllText(Path.Combine(server, "Plans", "q1.txt"), "plan");
        var local = Path.Combine(run.Root, "sync", "Team");
        Assert.Contains("\"IsActive\":false", run.Call("GetTeamFolderSyncState", "<- K2U_TeamFolderSyncActiveState"));
        Assert.Contains("\"IsActive\":false", run.Call("SetTeamFolderSyncState {\"IsActive\":true}", "<- K2U_TeamFolderSyncActiveState"));

        Switch(run, true);
        Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(local, "Plans", "q1.txt")), SyncMilliseconds));
        Assert.True(File.Exists(Path.Combine(run.Root, "sync", "users", "alice", "desktop.ini")));
        File.WriteAllText(Path.Combine(local, "local.txt"), "from here");
        File.WriteAllText(Path.Combine(server, "remote.txt"), "from there");
        Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(local, "remote.txt")), SyncMilliseconds));
        Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(server, "local.txt")), SyncMilliseconds));
        // Nothing failed, so there is nothing to resume: the answer tells the state as it is.
        Assert.Contains("{\"IsActive\":true,\"HasError\":true", run.Call("TeamFolderToggleErrorResumeRequest", "<- TeamFolderSyncUpdate"));

        Switch(run, false);
        Assert.False(Directory.Exists(local));
        Assert.True(File.Exists(Path.Combine(run.Root, "sync", "desktop.ini")));
        Assert.True(File.Exists(Path.Combine(server, "remote.txt")));
        // Switched off again, it answers that it is off.
        Switch(run, false);
    }

    /// <summary>
    /// A local folder inside the sync folder is refused; one outside is added, reaches the server
    /// and follows changes both ways; one whose name the server holds already is merged (the old
    /// local copy in the sync folder goes to the recycle bin); a removed one syncs no more.
    /// </summary>
    [Fact]
    public void Local_folders_are_added_merged_and_removed_as_multifolders()
    {
        using var run = SignedInRun();
        var sync = Path.Combine(run.Root, "sync");
        var home = Path.Combine(run.Root, "storage", "files", "users", "alice");
        Directory.CreateDirectory(Path.Combine(home, "Photos"));
        File.WriteAllText(Path.Combine(home, "Photos", "server.jpg"), "s");
        var docs = Directory.CreateDirectory(Path.Combine(run.Home, "Docs", "sub")).Parent!.FullName;
        File.WriteAllText(Path.Combine(docs, "sub", "a.txt"), "one");
        var photos = Directory.CreateDirectory(Path.Combine(run.Home, "Photos")).FullName;
        File.WriteAllText(Path.Combine(photos, "local.jpg"), "l");
        Assert.Contains("{\"Multifolders\":[]}", run.Call("MultifolderListInitialSyncRequest", "<- MULTIFOLDERS_INITIAL_SYNC_LIST_RESPONSE"));

        Assert.Contains("\"AddResult\":\"Failure\"", Add(run, Directory.CreateDirectory(Path.Combine(sync, "inner")).FullName, "MultifolderConfirmAddRequest"));
        Assert.Contains("\"AddResult\":\"Success\"", Add(run, docs, "MultifolderConfirmAddRequest"));
        Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(home, "Docs", "sub", "a.txt")), SyncMilliseconds));
        File.WriteAllText(Path.Combine(home, "Docs", "remote.txt"), "from there");
        Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(docs, "remote.txt")), SyncMilliseconds));
        Assert.False(Directory.Exists(Path.Combine(sync, "Docs")));
        Assert.Contains($"\"FolderName\":\"Docs\",\"FolderPath\":\"{docs}\"", run.Call("MultifolderListRequest", "<- MultifolderList"));

        Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(sync, "Photos", "server.jpg")), SyncMilliseconds));
        Assert.Contains("\"AddResult\":\"Success\"", Add(run, photos, "MultifolderConfirmMergeRequest"));
        Assert.False(Directory.Exists(Path.Combine(sync, "Photos")));
        Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(photos, "server.jpg")), SyncMilliseconds));
        Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(home, "Photos", "local.jpg")), SyncMilliseconds));

        Assert.Contains("\"IsSuccessful\":true", run.Call($"RemoveMultifolderFromSettingsRequest {{\"Path\":\"{docs}\"}}", "<- RemoveMultifolderResponse"));
        File.WriteAllText(Path.Combine(docs, "after.txt"), "stays here");
        Assert.DoesNotContain("Docs", run.Call("MultifolderListRequest", "<- MultifolderList"));
        Thread.Sleep(5000);
        Assert.False(File.Exists(Path.Combine(home, "Docs", "after.txt")));
    }

    private static AppRun SignedInRun()
    {
        var run = new AppRun(ownServer: true);
        run.Start();
        run.SignInAndSetUpSync();
        run.Call("RegisterToSyncStateUpdates", "<- SyncStateUpdate");
        return run;
    }

    /// <summary>With the sync disabled (ToggleSyncState), team-folder sync switched on or off, then the sync enabled again.</summary>
    private static void Switch(AppRun run, bool on)
    {
        run.Call("ToggleSyncState", "<- SyncStateUpdate [{\"IsDisabled\":true");
        var state = on ? "true" : "false";
        Assert.Contains($"\"IsActive\":{state},\"HasError\":false", run.Call($"SetTeamFolderSyncState {{\"IsActive\":{state}}}", "<- K2U_TeamFolderSyncActiveState"));
        run.Call("EnableSync", "<- SyncStateUpdate [{\"IsDisabled\":false,\"SessionState\":\"InactiveSyncWithoutErrors\"");
    }

    /// <summary>The settings' add: the wizard opens on the folder, the confirmation answers the result; the sync is enabled again.</summary>
    private static string Add(AppRun run, string folder, string confirm)
    {
        run.Call($"AddMultifolderFromSettingsRequest {{\"Path\":\"{folder}\"}}", "<- OpenMultifolderWizard");
        var result = run.Call($"{confirm} {{\"LocalPath\":\"{folder}\"}}", "<- MultifolderAddResult");
        run.Call("EnableSync", "<- SyncStateUpdate [{\"IsDisabled\":false");
        return result;
    }
}
