using System.Net.Http.Headers;
using System.Text.Json;
using Xunit;

namespace Pririnor.Tests.App;

/// <summary>
/// J2 to J5 as the user runs them: alice signs in, sets up the initial sync into a folder of the
/// run, and the sync process syncs it with the storage server stand-in, which another client
/// (these tests, with a token of their own) reads and changes through the API. Names carry a
/// run id, so runs that share alice's storage don't meet.
/// </summary>
[Collection("AppRun")]
public class SyncTests
{
    private readonly string _id = Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// J3 and J2: a file made locally reaches the server; files another client uploads reach the
    /// folder (in a sub-folder, in a folder whose name starts with a dot, which stays on the server)
    /// and one it deletes leaves it; paused, the sync leaves a new file alone, started it uploads it.
    /// </summary>
    [Fact]
    public void The_sync_folder_syncs_both_ways_and_follows_pause_and_start()
    {
        using var run = new AppRun();
        var folder = Onboard(run);
        using var server = new OtherClient();
        Assert.Contains("\"SessionState\"", run.Call("RegisterToSyncStateUpdates", "<- SyncStateUpdate"));

        File.WriteAllText(Path.Combine(folder, $"local-{_id}.txt"), "made locally");
        Assert.True(SpinWait.SpinUntil(() => server.Exists($"local-{_id}.txt"), 60000));
        server.Upload($"remote-{_id}", "r.txt", "made by another client");
        server.Upload($".dot-{_id}", "d.txt", "in a dot folder");
        var remote = Path.Combine(folder, $"remote-{_id}", "r.txt");
        Assert.True(SpinWait.SpinUntil(() => File.Exists(remote) && File.Exists(Path.Combine(folder, $".dot-{_id}", "d.txt")), 60000));
        Assert.Equal("made by another client", File.ReadAllText(remote));
        server.Delete($"remote-{_id}/r.txt");
        Assert.True(SpinWait.SpinUntil(() => !File.Exists(remote), 60000));

        run.Call("PauseSync", "<- SyncStateUpdate [{\"IsDisabled\":false,\"SessionState\":\"SyncStopped\"");
        File.WriteAllText(Path.Combine(folder, $"paused-{_id}.txt"), "made while paused");
        Thread.Sleep(3000);
        Assert.False(server.Exists($"paused-{_id}.txt"));
        Assert.True(server.Exists($".dot-{_id}/d.txt"));
        run.Call("StartSync", "<- SyncStateUpdate");
        Assert.True(SpinWait.SpinUntil(() => server.Exists($"paused-{_id}.txt"), 60000));
        Assert.Contains("\"Errors\":[]", run.Call("GetSyncErrorsRequest", "<- SyncErrorsUpdate"));
    }

    /// <summary>
    /// J3: a folder whose path passes Windows' limits is left out with what is in it (also a file
    /// whose own path is within them), each with a PathTooLong error; the folders within the limits
    /// and a file made afterwards reach the server.
    /// </summary>
    [Fact]
    public void A_too_long_folder_with_a_file_is_left_out_and_the_rest_syncs()
    {
        using var run = new AppRun();
        var folder = Onboard(run);
        using var server = new OtherClient();
        var name = new string('L', 120);
        var deep = Directory.CreateDirectory(Path.Combine(folder, $"deep-{_id}", name, name, name)).FullName;
        File.WriteAllText(Path.Combine(deep, "f.txt"), "x");
        var edge = Path.Combine(folder, $"edge-{_id}");
        var edgeName = new string('E', 250 - edge.Length - 1);
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(edge, edgeName)).FullName, "a.txt"), "a");
        Assert.True(SpinWait.SpinUntil(() => server.Exists($"deep-{_id}/{name}") && server.Exists($"edge-{_id}"), 60000));
        File.WriteAllText(Path.Combine(folder, $"after-{_id}.txt"), "after");
        Assert.True(SpinWait.SpinUntil(() => server.Exists($"after-{_id}.txt"), 60000));

        var errors = run.Call("GetSyncErrorsRequest", "<- SyncErrorsUpdate");
        Assert.Equal(5, errors.Split("\"ErrorId\":\"PathTooLong\"").Length - 1);
        Assert.Contains("\"FileName\":\"f.txt\"", errors);
        Assert.Contains("\"FileName\":\"a.txt\"", errors);
        Assert.False(server.Exists($"deep-{_id}/{name}/{name}") || server.Exists($"edge-{_id}/{edgeName}"));
    }

    /// <summary>
    /// J5 and J4: a folder unchecked in the tree leaves the disk and stays on the server; the sync
    /// folder, not moved where a path in it gets too long, moved under a new parent keeps its files
    /// there and goes on syncing from it.
    /// </summary>
    [Fact]
    public void An_unselected_folder_leaves_the_disk_and_the_moved_sync_folder_goes_on_syncing()
    {
        using var run = new AppRun();
        var folder = Onboard(run);
        using var server = new OtherClient();
        Directory.CreateDirectory(Path.Combine(folder, $"kept-{_id}"));
        Directory.CreateDirectory(Path.Combine(folder, $"dropped-{_id}"));
        File.WriteAllText(Path.Combine(folder, $"dropped-{_id}", "a.txt"), "a");
        Assert.True(SpinWait.SpinUntil(() => server.Exists($"dropped-{_id}/a.txt") && server.Exists($"kept-{_id}"), 60000));

        run.Call("RegisterToSyncStateUpdates", "<- SyncStateUpdate");
        run.Call("ToggleSyncState", "<- SyncStateUpdate [{\"IsDisabled\":true");
        var tree = Nodes(run.Call("GetTreeViewData", "<- K2U_TreeViewData"));
        tree[0]!["checkState"] = "mixed";
        foreach (var node in tree[0]!["children"]!.AsArray().Where(n => (string)n!["name"]! == $"dropped-{_id}"))
        {
            node!["checkState"] = "unchecked";
        }
        run.Call($"SetSelectiveSyncState {{\"IsActive\":true,\"Nodes\":{tree.ToJsonString()}}}", "<- K2U_SetSelectiveSyncFlag");
        Assert.True(SpinWait.SpinUntil(() => !Directory.Exists(Path.Combine(folder, $"dropped-{_id}")), 60000));
        Assert.True(server.Exists($"dropped-{_id}/a.txt"));
        Assert.True(Directory.Exists(Path.Combine(folder, $"kept-{_id}")));

        // A new place where a folder's path gets too long is refused with the general not-moveable message.
        var longFolder = Directory.CreateDirectory(Path.Combine(folder, $"long-{_id}-" + new string('x', 100))).FullName;
        var deep = Path.Combine(run.Home, new string('d', 100));
        Assert.Contains("\"GeneralNotMoveable\"", run.Call($"MoveSyncFolder {{\"SyncFolderPath\":\"{deep}\"}}", "<- ShowCrashWindow"));
        Assert.True(Directory.Exists(longFolder));
        Directory.Delete(longFolder);

        var parent = Path.Combine(run.Home, "moved");
        var moved = run.Call($"MoveSyncFolder {{\"SyncFolderPath\":\"{parent}\"}}", "<- SyncFolderMoveResult");
        var newFolder = Path.Combine(parent, "PRIRINOR FenbeNix");
        Assert.Contains(newFolder, moved);
        Assert.Contains(newFolder, run.Call("GetSyncFolderPath", "<- SyncFolderPath"));
        Assert.True(Directory.Exists(Path.Combine(newFolder, $"kept-{_id}")));
        Assert.False(Directory.Exists(folder));
        File.WriteAllText(Path.Combine(newFolder, $"after-move-{_id}.txt"), "moved");
        Assert.True(SpinWait.SpinUntil(() => server.Exists($"after-move-{_id}.txt"), 60000));
    }

    /// <summary>Signs alice in and sets up the initial sync into a new folder of the run, all checked.</summary>
    private static string Onboard(AppRun run)
    {
        run.Start();
        run.Call($"LoginRequest {{\"LoginCode\":\"{AppRun.LoginCode()}\"}}", "<- LoginResponse");
        var nodes = Nodes(run.Call("GetInitialOnBoardingTreeViewData", "<- INITIAL_SYNC_TREE_VIEW_DATA"));
        var folder = Path.Combine(run.Home, "Sync");
        var setUp = run.Call($"SetUpInitialSyncRequest {{\"SyncFolderPath\":\"{folder}\",\"IsActive\":true,\"Nodes\":{nodes.ToJsonString()},\"IsResync\":false}}",
            "<- INITIAL_SYNC_SETUP_RESPONSE");
        Assert.Contains("\"CanStartInitialSync\":true", setUp);
        run.Call("SetConsent {\"SendUserStatistics\":false,\"SendMarketingMessages\":false}", "<- LoginInfoResponse");
        return folder;
    }

    /// <summary>The Nodes of a tree message line ("[ui] &lt;- Name [{"Nodes":[...]}]").</summary>
    private static System.Text.Json.Nodes.JsonArray Nodes(string line) =>
        System.Text.Json.Nodes.JsonNode.Parse(line[line.IndexOf('[', 6)..])![0]!["Nodes"]!.AsArray();

    /// <summary>Another client of alice's storage: a token of its own, paths below her home.</summary>
    private sealed class OtherClient : IDisposable
    {
        private const string Home = "/users/alice";
        private readonly HttpClient _client = new();

        public OtherClient()
        {
            var token = _client.PostAsync(AppRun.Server + "/oauth2/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "authorization_code", ["code"] = AppRun.LoginCode()
            })).Result.Content.ReadAsStringAsync().Result;
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",
                JsonDocument.Parse(token).RootElement.GetProperty("access_token").GetString());
        }

        public bool Exists(string path) =>
            _client.GetAsync($"{AppRun.Server}/2.1/meta?path={Uri.EscapeDataString(Home + "/" + path)}").Result.IsSuccessStatusCode;

        /// <summary>Makes the folder below alice's home and uploads the file into it.</summary>
        public void Upload(string folder, string name, string content)
        {
            _client.PostAsync($"{AppRun.Server}/2.1/dir?path={Uri.EscapeDataString(Home + "/" + folder)}", null).Result.Dispose();
            var body = new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(content));
            body.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            Assert.True(_client.PostAsync($"{AppRun.Server}/2.1/file?dir={Uri.EscapeDataString(Home + "/" + folder)}&name={name}", body).Result.IsSuccessStatusCode);
        }

        public void Delete(string path) =>
            Assert.True(_client.DeleteAsync($"{AppRun.Server}/2.1/file?path={Uri.EscapeDataString(Home + "/" + path)}").Result.IsSuccessStatusCode);

        public void Dispose() => _client.Dispose();
    }
}
