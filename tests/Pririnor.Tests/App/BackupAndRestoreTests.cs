/*
 * Drives the app end to end through AppRun against the shared storage server for the backup and
 * restore hub calls. Each test starts from SignedInRun, which signs alice in and finishes
 * onboarding. It then waits until the log shows the backup feature has left its initializing
 * state. LocalFolders writes a fixed set of files whose sizes the byte and count assertions depend
 * on. Requests are built as raw JSON strings, and Backups parses the JSON array out of the
 * listing's message line.
 */
using System.Net.Sockets;
using System.Text.Json;
using Xunit;

namespace Pririnor.Tests.App;

/// <summary>
/// J10 and J11 as the user runs them: alice signed in and set up, the backup and restore hub calls
/// through the UI stand-in, against the storage stand-in (whose new account holds a phone backup).
/// One app runs at a time (its fixed ports), so the tests that start it share a collection.
/// </summary>
[Collection("AppRun")]
public class BackupAndRestoreTests
{
    /// <summary>
    /// Two local folders chosen in the tree are backed up with progress; a file that can't be read
    /// (a socket) is reported and the rest is backed up; the backup is listed, then deleted.
    /// </summary>
    [Fact]
    public void The_app_backs_up_two_chosen_folders_lists_the_backup_and_deletes_it()
    {
        using var run = SignedInRun();
        // docs holds a.txt (5 bytes) and sub/b.txt (11 bytes), and pics holds p.jpg (2995 bytes):
        // 5 + 11 + 2995 = 3011 bytes in 3 files, the totals asserted below.
        var (docs, pics) = LocalFolders(run);
        // Its file lasts while the socket is open: opening it to read fails.
        using var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
        // The socket file is not counted in the progress totals: the count stays 3 of 3, and the
        // socket shows up only as an error.
        socket.Bind(new UnixDomainSocketEndPoint(Path.Combine(docs, "locked.sock")));

        Assert.Contains("\"HasConfiguredBackup\":false", run.Call("GetBackupConfigurationRequest", "<- BackupConfigurationResponse"));
        Assert.Contains("\"Path\":\"/\"", run.Call("LoadBackupFileTreeRequest", "<- FileTree"));
        // Children are asked for the common parent of docs and pics, so both chosen folders must
        // be listed in one answer.
        var children = run.Call($"LoadBackupFileTreeChildrenRequest {{\"Path\":\"{Path.GetDirectoryName(docs)}\",\"CheckState\":\"unchecked\"}}",
            "<- BackupFileTreeNodesDataResponse");
        Assert.Contains($"\"Path\":\"{docs}\",\"IsFolder\":true", children);
        Assert.Contains($"\"Path\":\"{pics}\",\"IsFolder\":true", children);
        // A name containing a slash and an empty name must both be refused before a valid name is
        // accepted.
        Assert.Contains("\"HasNameError\":true", run.Call(SaveConfiguration("my/pc", docs, pics), "<- SaveBackupConfigurationResult"));
        Assert.Contains("\"HasNameError\":true", run.Call(SaveConfiguration("", docs, pics), "<- SaveBackupConfigurationResult"));
        // The random suffix keeps this backup apart from any left on the shared server by other
        // runs; the Single lookups below fail on duplicates.
        var name = "pc" + Random.Shared.Next(1000000);
        Assert.Contains("\"HasNameError\":false", run.Call(SaveConfiguration(name, docs, pics), "<- SaveBackupConfigurationResult"));

        run.Call("RegisterBackupAndRestoreEventsRequest", "<- RegisterBackupAndRestoreEventsOnItIsAlreadyRunning");
        Assert.Contains("\"HasBackupErrors\":true", run.Call("StartManualBackupRequest", "<- BackupOrRestoreFinished"));
        // The default fromLine of 0 searches all output so far, and the final report is expected
        // to be there already, so one second is enough.
        run.WaitFor("<- BackupRestoreProgressReport [{\"Bytes\":3011,\"BytesTotal\":3011,\"Count\":3,\"CountTotal\":3}]", seconds: 1);
        // The unreadable socket is the cause of HasBackupErrors being true above.
        Assert.Contains($"{{\"Reason\":\"FileIsLocked\",\"Path\":\"{docs}/locked.sock\"}}", run.Call("GetBackupErrorsRequest", "<- BackupErrorsResponse"));

        var backup = Backups(run).Single(b => b.GetProperty("Name").GetString() == name);
        Assert.Equal("windows", backup.GetProperty("OsFamily").GetString());
        Assert.Equal(3011, backup.GetProperty("FilesMetaData").GetProperty("Bytes").GetInt64());
        // The backup is sent back exactly as the listing returned it, as raw JSON.
        run.Call($"DeleteBackup {{\"Backup\":{backup.GetRawText()}}}", "<- DeleteBackupResponse");
        Assert.DoesNotContain(Backups(run), b => b.GetProperty("Name").GetString() == name);
    }

    /// <summary>
    /// The device's backup comes back in the chosen place as the restore tree picks it; the phone
    /// backup comes back as vCard contacts, an iCal calendar and its photos and video.
    /// </summary>
    [Fact]
    public void The_app_restores_a_windows_backup_and_a_phone_backup()
    {
        using var run = SignedInRun();
        var (docs, pics) = LocalFolders(run);
        var name = "pc" + Random.Shared.Next(1000000);
        run.Call(SaveConfiguration(name, docs, pics), "<- SaveBackupConfigurationResult");
        run.Call("RegisterBackupAndRestoreEventsRequest", "<- RegisterBackupAndRestoreEventsOnItIsAlreadyRunning");
        // No socket is created in this test, so the backup must finish without errors.
        Assert.Contains("\"HasBackupErrors\":false", run.Call("StartManualBackupRequest", "<- BackupOrRestoreFinished"));
        var backups = Backups(run);
        var backup = backups.Single(b => b.GetProperty("Name").GetString() == name).GetRawText();
        // Single requires the account to hold exactly one android backup.
        var phone = backups.Single(b => b.GetProperty("OsFamily").GetString() == "android").GetRawText();

        var tree = run.Call($"LoadRestoreFileTreeRequest {{\"Backup\":{backup},\"CancelTokenUuid\":\"{name}\"}}", "<- BackupFileTreeData");
        // Size 11 is the one file b.txt in sub.
        Assert.Contains($"\"Path\":\"{docs}/sub\",\"IsFolder\":true,\"Size\":11", tree);
        var target = Directory.CreateDirectory(Path.Combine(run.Home, "restored")).FullName;
        // Only docs is checked, so pics must stay out of the restore.
        var nodes = $"[{{\"Path\":\"{docs}\",\"IsFolder\":true,\"CheckState\":\"checked\"}}]";
        run.Call($"RestoreWindowsBackupRequest {{\"Backup\":{backup},\"RestorePath\":\"{target}\",\"Nodes\":{nodes}}}", "<- BackupOrRestoreFinished");
        // The restore makes one folder under target and rebuilds the original absolute path
        // beneath it. Because docs begins with '/', concatenation gives, for example,
        // target/<folder>/home/.../local/Documents.
        var restored = Directory.GetDirectories(target).Single() + docs;
        Assert.Equal("hello", File.ReadAllText(Path.Combine(restored, "a.txt")));
        Assert.Equal("second file", File.ReadAllText(Path.Combine(restored, "sub", "b.txt")));
        Assert.False(Directory.Exists(Directory.GetDirectories(target).Single() + pics));

        var phoneTarget = Directory.CreateDirectory(Path.Combine(run.Home, "phone")).FullName;
        run.Call($"RestoreMobileBackupRequest {{\"Backup\":{phone},\"RestorePath\":\"{phoneTarget}\",\"DoImageRestore\":true," +
            "\"DoVideosRestore\":true,\"DoAudiosRestore\":true,\"DoContactsRestore\":true,\"DoCalendarsRestore\":true}", "<- BackupOrRestoreFinished");
        Assert.Contains("\"Errors\":[]", run.Call("GetRestoreErrorsRequest", "<- RestoreErrorsResponse"));
        var device = Directory.GetDirectories(phoneTarget).Single();
        Assert.Contains("FN:Ann Lee\r\nN:Lee;Ann;;;\r\nBDAY:19900517\r\nORG:Acme\r\nEMAIL;TYPE=home:ann@example.org", File.ReadAllText(Path.Combine(device, "Contacts", "Ann Lee.vcf")));
        Assert.StartsWith("BEGIN:VCARD\r\n", File.ReadAllText(Path.Combine(device, "Contacts", "Bob Stone.vcf")));
        var calendar = File.ReadAllText(Path.Combine(device, "Calendars", "Family.ics"));
        Assert.Contains("SUMMARY:Dentist\r\nLOCATION:Main St 1\r\nDTSTART:20260601T080000Z\r\nDTEND:20260601T090000Z\r\nEND:VEVENT", calendar);
        Assert.EndsWith("END:VCALENDAR\r\n", calendar);
        var beach = File.ReadAllBytes(Path.Combine(device, "Images", "DCIM", "Camera", "beach.png"));
        // beach.png comes back under two source folders with identical bytes.
        Assert.Equal(beach, File.ReadAllBytes(Path.Combine(device, "Images", "Pictures", "Holiday", "beach.png")));
        Assert.Equal(463, beach.Length);
        Assert.True(File.Exists(Path.Combine(device, "Images", "DCIM", "Camera", "sunset.png")));
        Assert.Equal(32, new FileInfo(Path.Combine(device, "Videos", "DCIM", "Camera", "clip.mp4")).Length);
    }

    /// <summary>
    /// Alice signed in and through the initial set-up (which starts the session and so the backup
    /// feature), with the feature initialized.
    /// </summary>
    private static AppRun SignedInRun()
    {
        var run = new AppRun();
        run.Start();
        run.Call($"LoginRequest {{\"LoginCode\":\"{AppRun.LoginCode()}\"}}", "<- OnboardingUiTrigger");
        var tree = run.Call("GetInitialOnBoardingTreeViewData", "<- INITIAL_SYNC_TREE_VIEW_DATA");
        // Skips the 9 characters of {"Nodes": and drops the last two characters, which leaves only
        // the nodes array to pass on.
        var nodes = tree[(tree.IndexOf("{\"Nodes\":", StringComparison.Ordinal) + 9)..^2];
        var sync = Directory.CreateDirectory(Path.Combine(run.Home, "sync")).FullName;
        run.Call($"SetUpInitialSyncRequest {{\"SyncFolderPath\":\"{sync}\",\"IsActive\":true,\"Nodes\":{nodes},\"IsResync\":false}}",
            "<- INITIAL_SYNC_SETUP_RESPONSE");
        run.Call("SetConsent {\"SendUserStatistics\":false,\"SendMarketingMessages\":false}", "<- LoginInfoResponse");
        var log = Path.Combine(run.Home, ".local", "share", "PRIRINOR FenbeNix", "Logs", "log.txt");
        // Polling the log is the readiness signal; ReadShared is used because the app keeps the
        // log open while writing.
        Assert.True(SpinWait.SpinUntil(() => ReadShared(log).Contains("from <FeatureInitializing> to"), 30000));
        return run;
    }

    private static (string Docs, string Pics) LocalFolders(AppRun run)
    {
        // Creating sub creates Documents too, and Parent yields the Documents path.
        var docs = Directory.CreateDirectory(Path.Combine(run.Home, "local", "Documents", "sub")).Parent!.FullName;
        var pics = Directory.CreateDirectory(Path.Combine(run.Home, "local", "Pictures")).FullName;
        // A sibling folder that is never chosen, so the tree holds more than the two backed-up
        // roots.
        Directory.CreateDirectory(Path.Combine(run.Home, "local", "Other"));
        File.WriteAllText(Path.Combine(docs, "a.txt"), "hello");
        File.WriteAllText(Path.Combine(docs, "sub", "b.txt"), "second file");
        File.WriteAllBytes(Path.Combine(pics, "p.jpg"), new byte[2995]);
        return (docs, pics);
    }

    /// <summary>
    /// The roots are JSON-serialized so their paths get escaped; the name is inserted raw.
    /// </summary>
    private static string SaveConfiguration(string name, params string[] roots) =>
        $"SaveBackupConfigurationRequest {{\"Name\":\"{name}\",\"RemoveDeletedFilesInBackup\":true,\"IsAutomaticBackup\":false," +
        $"\"BackupRootPaths\":{JsonSerializer.Serialize(roots)},\"BackupFilePaths\":[]}}";

    private static List<JsonElement> Backups(AppRun run)
    {
        var line = run.Call("GetExistingBackups", "<- GetExistingBackupsResponse");
        // The line reads "[ui] <- GetExistingBackupsResponse [...]"; parsing from " [" takes the
        // payload array, whose first element carries Backups.
        return JsonDocument.Parse(line[line.IndexOf(" [", StringComparison.Ordinal)..])
            .RootElement[0].GetProperty("Backups").EnumerateArray().ToList();
    }

    private static string ReadShared(string file)
    {
        // Returns empty while the app has not yet created the log, so SpinUntil keeps polling
        // instead of throwing.
        if (!File.Exists(file))
        {
            return "";
        }
        // FileShare.ReadWrite lets this open the file while the app holds it open for writing.
        using var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        return new StreamReader(stream).ReadToEnd();
    }
}
