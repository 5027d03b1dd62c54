using System.Diagnostics;
using System.Net;
using Xunit;

namespace Pririnor.Tests.App;

/// <summary>App runs use fixed ports (the cross-app and shell-extension hosts): one at a time.</summary>
[CollectionDefinition("AppRun", DisableParallelization = true)]
public class AppRunCollection;

/// <summary>
/// The app (008) started as the README starts it: "dotnet Pririnor.App.dll" from its build output
/// folder, with the UI stand-in as "UI/Pririnor UI.exe", the sync program as "Pririnor.Sync.exe"
/// and the updater in "Updater", against the storage server stand-in that PRIRINOR_SERVER names.
/// The run has a home of its own (its data, logs and Windows host stand-in data); the hub calls
/// go through the UI stand-in's calls file and its output is read back. With ownServer it runs its
/// own storage server stand-in (its data in the run's folder, on a free port), which it can stop
/// and start again.
/// </summary>
public sealed class AppRun : IDisposable
{
    public static readonly string Server = Environment.GetEnvironmentVariable("PRIRINOR_SERVER") ?? "http://127.0.0.1:5080";
    public static readonly string Repository = FindRepository();
    private static readonly string AppFolder = Path.Combine(Repository, "008_PririnorApp", "bin", "Debug", "net10.0");

    private readonly string _root = Directory.CreateTempSubdirectory("pririnor-app-").FullName;
    private Process _app;
    private Process _storage;

    public string Home => Path.Combine(_root, "home");
    public string DataFolder => Path.Combine(Home, ".local", "share", "PRIRINOR FenbeNix", "Data");
    private string CallsFile => Path.Combine(_root, "calls");
    private string OutFile => Path.Combine(_root, "ui-out.txt");

    public string Root => _root;
    public string ServerAddress { get; } = Server;

    /// <summary>Environment settings the app is started with (e.g. LANG).</summary>
    public Dictionary<string, string> Settings { get; } = new();

    public AppRun(bool ownServer = false)
    {
        Directory.CreateDirectory(Path.Combine(_root, "tmp"));
        Link(Path.Combine(Repository, "stubs", "UiStandIn", "bin", "Debug", "net10.0", "UiStandIn"), Path.Combine(AppFolder, "UI", "Pririnor UI.exe"));
        Link(Path.Combine(Repository, "012_PririnorSync", "bin", "Debug", "net10.0", "Pririnor.Sync"), Path.Combine(AppFolder, "Pririnor.Sync.exe"));
        var updater = Path.Combine(AppFolder, "Updater", "PRIRINOR FenbeNix Update.exe");
        Directory.CreateDirectory(Path.GetDirectoryName(updater)!);
        foreach (var file in Directory.GetFiles(Path.Combine(Repository, "007_Updater", "bin", "Debug", "net48")))
        {
            File.Copy(file, Path.Combine(AppFolder, "Updater", Path.GetFileName(file)), true);
        }
        File.WriteAllText(updater, "#!/bin/sh\nexec xvfb-run -a mono \"$(dirname \"$0\")/Updater.App.exe\" \"$@\"\n");
        File.SetUnixFileMode(updater, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        File.WriteAllText(CallsFile, "");
        if (ownServer)
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ServerAddress = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();
            StartServer();
        }
    }

    /// <summary>Starts the run's own storage server stand-in and waits until it answers.</summary>
    public void StartServer()
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var argument in new[] { Path.Combine(Repository, "stubs", "StorageServer", "bin", "Debug", "net10.0", "StorageServer.dll"),
                     "--urls", ServerAddress, "--data", Path.Combine(_root, "storage") })
        {
            start.ArgumentList.Add(argument);
        }
        _storage = Process.Start(start)!;
        _storage.OutputDataReceived += (_, _) => { };
        _storage.ErrorDataReceived += (_, _) => { };
        _storage.BeginOutputReadLine();
        _storage.BeginErrorReadLine();
        using var client = new HttpClient();
        Assert.True(SpinWait.SpinUntil(() =>
        {
            try { return client.GetAsync(ServerAddress + "/2.1/changelog/languages").Result.IsSuccessStatusCode; }
            catch (AggregateException) { return false; }
        }, 30000));
    }

    public void StopServer()
    {
        _storage.Kill();
        _storage.WaitForExit();
    }

    /// <summary>Starts the app (with the given command-line arguments) and waits until the UI stand-in is connected.</summary>
    public void Start(params string[] arguments)
    {
        var lines = Lines().Length;
        _app = Launch(arguments);
        WaitFor("-> ConnectCommunicationWindow done", lines);
    }

    /// <summary>Starts the app again beside the running one (as AutoPlay does): it hands its arguments over and ends.</summary>
    public void HandOver(params string[] arguments)
    {
        using var second = Launch(arguments);
        Assert.True(second.WaitForExit(60000));
    }

    private Process Launch(string[] arguments)
    {
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = AppFolder, RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add("Pririnor.App.dll");
        foreach (var argument in arguments) start.ArgumentList.Add(argument);
        start.Environment["HOME"] = Home;
        start.Environment["TMPDIR"] = Path.Combine(_root, "tmp");
        start.Environment.Remove("XDG_DATA_HOME");
        start.Environment["PRIRINOR_SERVER"] = ServerAddress;
        foreach (var (name, value) in Settings)
        {
            start.Environment[name] = value;
        }
        start.Environment["PRIRINOR_UI_CALLS"] = CallsFile;
        start.Environment["PRIRINOR_UI_OUT"] = OutFile;
        var app = Process.Start(start)!;
        app.OutputDataReceived += (_, _) => { };
        app.ErrorDataReceived += (_, _) => { };
        app.BeginOutputReadLine();
        app.BeginErrorReadLine();
        return app;
    }

    /// <summary>Ends the app as the system does at shutdown (SIGTERM) and waits for it.</summary>
    public void Stop()
    {
        Process.Start("kill", ["-TERM", _app.Id.ToString()])!.WaitForExit();
        if (!_app.WaitForExit(30000))
        {
            _app.Kill(true);
        }
        _app = null;
    }

    /// <summary>
    /// Sends one hub call ("Name" or "Name {json}") and returns the first message line starting
    /// with the given text ("&lt;- Name") that the app sends after it.
    /// </summary>
    public string Call(string call, string answer)
    {
        var lines = Lines().Length;
        File.AppendAllText(CallsFile, call + "\n");
        return WaitFor(answer, lines);
    }

    public string WaitFor(string start, int fromLine = 0, int seconds = 90)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < until)
        {
            var line = Lines().Skip(fromLine).FirstOrDefault(l => l.StartsWith("[ui] " + start));
            if (line != null)
            {
                return line;
            }
            Thread.Sleep(200);
        }
        throw new TimeoutException($"No \"{start}\" from the app; the UI stand-in printed:\n{string.Join("\n", Lines())}");
    }

    /// <summary>
    /// Signs alice in and sets the sync up as the UI's onboarding does: the server's tree, the
    /// initial sync set-up with the folder "sync" of the run, the consent (both declined).
    /// </summary>
    public void SignInAndSetUpSync()
    {
        Call($"LoginRequest {{\"LoginCode\":\"{LoginCode(ServerAddress)}\"}}", "<- LoginResponse");
        var tree = Call("GetInitialOnBoardingTreeViewData", "<- INITIAL_SYNC_TREE_VIEW_DATA");
        var nodes = tree[(tree.IndexOf("\"Nodes\":") + 8)..^2];
        var sync = Directory.CreateDirectory(Path.Combine(_root, "sync")).FullName;
        Assert.Contains("\"CanStartInitialSync\":true", Call($"SetUpInitialSyncRequest {{\"SyncFolderPath\":\"{sync}\",\"IsActive\":true,\"Nodes\":{nodes},\"IsResync\":false}}",
            "<- INITIAL_SYNC_SETUP_RESPONSE"));
        Call("SetConsent {\"SendUserStatistics\":false,\"SendMarketingMessages\":false}", "-> SetConsent done");
    }

    /// <summary>Whether the app ends within the given time.</summary>
    public bool Exits(int milliseconds) => _app.WaitForExit(milliseconds);

    /// <summary>The message lines starting with the given text ("&lt;- Name") the UI stand-in printed so far.</summary>
    public string[] Received(string start) => Lines().Where(l => l.StartsWith("[ui] " + start)).ToArray();

    public bool SyncProcessRuns() =>
        Process.GetProcesses().Any(p => { try { return p.MainModule?.FileName?.EndsWith("Pririnor.Sync") == true && File.ReadAllText($"/proc/{p.Id}/environ").Contains(Home); } catch (Exception) { return false; } });

    /// <summary>A sign-in code for alice, as the storage stand-in's login form redirects with it.</summary>
    public static string LoginCode(string server = null)
    {
        using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var response = client.PostAsync((server ?? Server) + "/client/authorize",
            new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "alice", ["password"] = "wonderland" })).Result;
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        return response.Headers.Location!.Query.Split("code=")[1];
    }

    private string[] Lines()
    {
        using var stream = new FileStream(OutFile, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite);
        return new StreamReader(stream).ReadToEnd().Split('\n');
    }

    private static void Link(string target, string link)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(link)!);
        File.Delete(link);
        File.CreateSymbolicLink(link, target);
    }

    private static string FindRepository()
    {
        var folder = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(folder, "Pririnor.sln")))
        {
            folder = Path.GetDirectoryName(folder.TrimEnd('/'))!;
        }
        return folder;
    }

    public void Dispose()
    {
        foreach (var process in new[] { _app, _storage })
        {
            try
            {
                process?.Kill(true);
            }
            catch (InvalidOperationException)
            {
            }
        }
        Directory.Delete(_root, true);
    }
}
