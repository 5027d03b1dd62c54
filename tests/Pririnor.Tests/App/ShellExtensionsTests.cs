using System.Diagnostics;
using Xunit;

namespace Pririnor.Tests.App;

/// <summary>
/// J17 as Explorer runs it: the Explorer example (stubs/SharpShell/Explorer, net48 under Mono)
/// asks the signed-in app over WCF about a file in the sync folder, and a click on its menu
/// reaches the app.
/// </summary>
[Collection("AppRun")]
public class ShellExtensionsTests
{
    [Fact]
    public void A_synced_file_gets_the_in_sync_overlay_and_its_menu_clicks_reach_the_app()
    {
        using var run = new AppRun();
        run.Start();
        run.SignInAndSetUpSync();
        var folder = Path.Combine(run.Root, "sync");
        var file = Path.Combine(folder, "synced.txt");
        File.WriteAllText(file, "synced");

        string[] output = null;
        Assert.True(SpinWait.SpinUntil(() => Shown(output = Explorer(run, file, folder, "99"), file).SequenceEqual(["PririnorOverlayIconCheck"]), 60000),
            string.Join("\n", output));
        var share = output.Single(l => l.EndsWith("] Share file")).Trim();
        Explorer(run, file, folder, share[1..share.IndexOf(']')]);
        Assert.Contains($"{{\"Path\":\"{file}\"}}", run.WaitFor("<- OpenCreateShareMessage"));
    }

    /// <summary>The overlay handlers the example reports as showing for the path.</summary>
    private static string[] Shown(string[] output, string path) =>
        output.Select((line, i) => (line, i)).Where(l => l.line == $"  {path}: shows")
            .Select(l => output.Take(l.i).Last(h => !h.StartsWith(' ')).Split(' ')[0]).ToArray();

    private static string[] Explorer(AppRun run, string file, string folder, string command)
    {
        var start = new ProcessStartInfo("xvfb-run") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var argument in new[] { "-a", "mono", Path.Combine(AppRun.Repository, "stubs", "SharpShell", "Explorer", "bin", "Debug", "net48", "Explorer.exe"), file, folder, command })
        {
            start.ArgumentList.Add(argument);
        }
        start.Environment["TMPDIR"] = Path.Combine(run.Root, "tmp");
        using var explorer = Process.Start(start)!;
        var output = explorer.StandardOutput.ReadToEnd();
        explorer.WaitForExit();
        return output.Split('\n');
    }
}
