using System.Net.Http.Headers;
using System.Text.Json;
using Xunit;

namespace Pririnor.Tests.App;

[Collection("AppRun")]
public class QuotaConnectivityProxyTests
{
    /// <summary>
    /// J7 as the user runs it, against the run's own storage stand-in: the storage figures come
    /// from the server and grow when another client uploads (the sync process hears the doorbell
    /// and has the app read the zone again, at most every 30 seconds); the app is offline while
    /// the server is stopped and connected once it is back; a proxy nothing answers at is refused,
    /// one that reaches the API is kept with its user and password over a restart. The storage
    /// stand-in takes the absolute-form requests a proxy gets, so it serves as the proxy.
    /// </summary>
    [Fact]
    public void Storage_figures_connectivity_and_proxy_follow_the_server()
    {
        using var run = new AppRun(ownServer: true);
        run.Start();
        run.SignInAndSetUpSync();
        var syncLog = Path.Combine(run.DataFolder, "alice", "syncLog.txt");
        Assert.True(SpinWait.SpinUntil(() => File.Exists(syncLog) && File.ReadAllText(syncLog).Contains("Web socket connected."), 60000));
        run.Call("SubscribeToStorageData", "<- SendStorageData");
        Assert.True(SpinWait.SpinUntil(() => run.Received("<- SendStorageData").Any(l => l.Contains("{\"ShowDefault\":false,\"UsedStorageInByte\":") && l.Contains("\"MaxStorageInByte\":10737418240}")), 30000));
        var pushes = run.Received("<- SendStorageData").Length;
        var used = long.Parse(run.Received("<- SendStorageData").Last().Split("\"UsedStorageInByte\":")[1].Split(',')[0]);
        Upload(run.ServerAddress, 300000);
        Assert.True(SpinWait.SpinUntil(() => run.Received("<- SendStorageData").Skip(pushes).Any(l => l.Contains($"\"UsedStorageInByte\":{used + 300000},")), 60000));

        run.StopServer();
        Assert.Contains("\"IsConnected\":false", run.Call("GetConnectivityStatus", "<- ConnectivityStatus"));
        run.StartServer();
        Assert.Contains("\"IsConnected\":true", run.Call("GetConnectivityStatus", "<- ConnectivityStatus"));

        var port = new Uri(run.ServerAddress).Port;
        const string proxy = "\"UseAutoProxy\":false,\"UseManualProxy\":true,\"UseNoProxy\":false,\"Server\":\"127.0.0.1\",\"Port\":{0},\"RequiresPassword\":true,\"UserName\":\"bob\",\"Password\":\"secret\"";
        Assert.Contains("\"IsSuccess\":false", run.Call("SetProxySettings {" + string.Format(proxy, 9) + "}", "<- SetProxySettingsResponse"));
        Assert.Contains("\"IsSuccess\":true", run.Call("SetProxySettings {" + string.Format(proxy, port) + "}", "<- SetProxySettingsResponse"));
        run.Stop();
        run.Start();
        Assert.Contains(string.Format(proxy, port), run.Call("GetProxySettings", "<- ProxySettingsData"));
    }

    /// <summary>Uploads a file of the given size to alice's home as another client.</summary>
    private static void Upload(string server, int size)
    {
        using var client = new HttpClient();
        var token = client.PostAsync(server + "/oauth2/token", new FormUrlEncodedContent(new Dictionary<string, string>
            { ["grant_type"] = "authorization_code", ["code"] = AppRun.LoginCode(server) })).Result.Content.ReadAsStringAsync().Result;
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", JsonDocument.Parse(token).RootElement.GetProperty("access_token").GetString());
        var content = new ByteArrayContent(new byte[size]);
        content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        Assert.True(client.PutAsync(server + "/2.1/file?dir=/users/alice&name=upload.bin", content).Result.IsSuccessStatusCode);
    }
}
