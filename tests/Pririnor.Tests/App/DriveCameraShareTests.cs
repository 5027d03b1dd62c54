using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Pririnor.Tests.App;

/// <summary>J12, J13 and J14 as the user runs them in the signed-in app.</summary>
[Collection("AppRun")]
public class DriveCameraShareTests
{
    /// <summary>Another client of alice's: the storage stand-in's API with a token of its own.</summary>
    private static HttpClient Api(AppRun run)
    {
        using var plain = new HttpClient();
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "authorization_code", ["code"] = AppRun.LoginCode(run.ServerAddress) });
        var token = JsonDocument.Parse(plain.PostAsync(run.ServerAddress + "/oauth2/token", form).Result.Content.ReadAsStringAsync().Result)
            .RootElement.GetProperty("access_token").GetString();
        var api = new HttpClient { BaseAddress = new Uri(run.ServerAddress + "/2.1/") };
        api.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return api;
    }

    /// <summary>The file's content once the sync has put it on the server.</summary>
    private static byte[] OnServer(HttpClient api, string path)
    {
        byte[] content = null;
        Assert.True(SpinWait.SpinUntil(() =>
        {
            var response = api.GetAsync("file?path=" + Uri.EscapeDataString("/users/alice" + path)).Result;
            content = response.IsSuccessStatusCode ? response.Content.ReadAsByteArrayAsync().Result : null;
            return content != null;
        }, 60000), path + " did not reach the server");
        return content;
    }

    /// <summary>
    /// J12: free letters listed; a drive mapped through the Windows host stand-in's mpr (the table
    /// of letter to remote name) with the password kept in its Credential Manager, read back,
    /// moved to another letter; a letter another mapping holds is refused.
    /// </summary>
    [Fact]
    public void A_WebDAV_drive_is_set_up_read_back_and_changed()
    {
        using var run = new AppRun(ownServer: true);
        run.Start();
        Assert.Contains("\"IsLoggedIn\":true", run.Call($"LoginRequest {{\"LoginCode\":\"{AppRun.LoginCode(run.ServerAddress)}\"}}", "<- LoginResponse"));
        var hostData = Path.Combine(run.Home, ".local", "share", "WindowsHost");

        Assert.Contains("\"W\"", run.Call("GetAvailableDriveLetters", "<- GetAvailableDriveLettersResponse"));
        Assert.Contains("\"Success\":true", run.Call("SetUpDriveRequest {\"DriveLetter\":\"W\",\"DrivePassword\":\"wonderland\",\"RememberDriveSetup\":true}", "<- SetUpDriveResponse"));
        Assert.Contains("{\"IsConfigured\":true,\"DriveLetter\":\"W\",\"HasPassword\":true}", run.Call("GetDriveConfigRequest", "<- DriveConfigResponse"));
        Assert.DoesNotContain("\"W\"", run.Call("GetAvailableDriveLetters", "<- GetAvailableDriveLettersResponse"));
        Assert.Contains("\"LocalName\":\"W:\",\"RemoteName\":\"https://alice.webdav.drivehost.example\"", File.ReadAllText(Path.Combine(hostData, "netdrives.json")));
        Assert.Contains("\"Target\":\"alice.webdav.drivehost.example\",\"UserName\":\"alice\",\"Password\":\"wonderland\"", File.ReadAllText(Path.Combine(hostData, "credentials.json")));

        // The stored password is taken when the request brings none.
        Assert.Contains("\"IsSuccess\":true", run.Call("ChangeDriveRequest {\"DriveLetter\":\"Q\",\"Password\":\"\",\"StorePassword\":true,\"RemoveDrive\":false}", "<- ChangeDriveResponse"));
        Assert.Contains("\"DriveLetter\":\"Q\"", run.Call("GetDriveConfigRequest", "<- DriveConfigResponse"));
        var letters = run.Call("GetAvailableDriveLetters", "<- GetAvailableDriveLettersResponse");
        Assert.Contains("\"W\"", letters);
        Assert.DoesNotContain("\"Q\"", letters);

        var table = Path.Combine(hostData, "netdrives.json");
        File.WriteAllText(table, File.ReadAllText(table).TrimEnd(']') + ",{\"LocalName\":\"X:\",\"RemoteName\":\"\\\\\\\\fileserver\\\\public\",\"Remembered\":true}]");
        Assert.Contains("\"IsSuccess\":false", run.Call("ChangeDriveRequest {\"DriveLetter\":\"X\",\"Password\":\"\",\"StorePassword\":true,\"RemoveDrive\":false}", "<- ChangeDriveResponse"));
        Assert.Contains("fileserver", File.ReadAllText(table));
    }

    /// <summary>
    /// J13: AutoPlay's start ("/autoplay" and the device) hands over to the running app, whose one
    /// UI gets the trigger; with a stand-in phone plugged in the app finds it and imports its two
    /// photos and its video into the camera-upload folder, from where the sync uploads them; a
    /// second import finds nothing new; a blacklisted device is skipped at the next AutoPlay start.
    /// </summary>
    [Fact]
    public void A_plugged_in_device_is_listed_its_media_uploaded_once_and_a_blacklisted_one_skipped()
    {
        using var run = new AppRun(ownServer: true);
        run.Start();
        run.SignInAndSetUpSync();
        var syncFolder = Path.Combine(run.Root, "sync");
        // The camera-upload folder of an earlier upload (the app makes a first one once the sync has
        // read its tree, which a sync process just started has not).
        Directory.CreateDirectory(Path.Combine(syncFolder, "Camera Upload"));
        run.Stop();

        var device = Path.Combine(run.Home, "devices", "AlicePhone");
        var camera = Path.Combine(device, "Internal storage", "DCIM", "Camera");
        Directory.CreateDirectory(camera);
        var media = new[] { "IMG_20261201_101500.jpg", "IMG_20261202_121000.jpg", "VID_20261203_090000.mp4" };
        foreach (var name in media)
        {
            File.WriteAllBytes(Path.Combine(camera, name), Guid.NewGuid().ToByteArray());
        }
        run.Settings["PORTABLE_DEVICES_DIR"] = Path.GetDirectoryName(device);
        run.Start();
        run.HandOver("/autoplay", device);
        run.WaitFor("<- CameraUploadTrigger");
        Assert.Single(Process.GetProcessesByName("Pririnor UI.exe"), p => File.ReadAllText($"/proc/{p.Id}/environ").Contains(run.Home));

        Assert.Contains($"{{\"DeviceId\":\"{device}\",\"DeviceDisplayName\":\"AlicePhone\"", run.Call("ConnectedDevicesRequest", "<- CameraUploadConnectedDevices"));
        Assert.Contains("\"MediaUploadImportMode\":0", run.Call("GetMediaUploadState", "<- MediaImportEnabledState"));
        var finished = run.Call($"StartCameraUpload {{\"DeviceId\":\"{device}\"}}", "<- CameraUploadFinished");
        Assert.Contains("\"ImportableItemsCount\":3,\"SuccessfullyImportedItemsCount\":3", finished);
        var importFolder = Regex.Match(finished, "\"ImportFolderPath\":\"([^\"]*)\"").Groups[1].Value;
        Assert.StartsWith(Path.Combine(syncFolder, "Camera Upload", "AlicePhone "), importFolder);
        using (var api = Api(run))
        {
            foreach (var name in media)
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(camera, name)), OnServer(api, importFolder[syncFolder.Length..] + "/DCIM/Camera/" + name));
            }
        }

        Assert.Contains("CameraUploadNoNewImportableContent", run.Call($"StartCameraUpload {{\"DeviceId\":\"{device}\"}}", "<- ShowCrashWindow"));
        run.Call("CancelCameraUpload", "<- CameraUploadUIUsed");

        run.Call($"BlacklistDeviceForCameraUploadRequest {{\"DeviceId\":\"{device}\"}}", "-> BlacklistDeviceForCameraUploadRequest done");
        run.Stop();
        run.Start("/autoplay", device);
        var log = Path.Combine(run.Home, ".local", "share", "PRIRINOR FenbeNix", "Logs", "log.txt");
        Assert.True(SpinWait.SpinUntil(() => File.ReadAllText(log).Contains("StartDevicesScan found 0 devices remaining after blacklist filter"), 60000));
    }

    /// <summary>
    /// J14: share links for a file and folder (put on the server by another client and synced
    /// down) made on the storage stand-in (the file's link serves it), their settings changed (password, expiry, download limit, writable) and read back.
    /// </summary>
    [Fact]
    public void A_synced_file_and_folder_are_shared_and_their_settings_changed_and_read_back()
    {
        using var run = new AppRun(ownServer: true);
        using (var api = Api(run))
        {
            Assert.True(api.PostAsync("dir?path=" + Uri.EscapeDataString("/users/alice/Shared"), null).Result.IsSuccessStatusCode);
            Assert.True(api.PostAsync("file?dir=" + Uri.EscapeDataString("/users/alice/Shared") + "&name=notes.txt", new ByteArrayContent("hello from alice"u8.ToArray())).Result.IsSuccessStatusCode);
        }
        run.Start();
        run.SignInAndSetUpSync();
        var folder = Path.Combine(run.Root, "sync", "Shared");
        var file = Path.Combine(folder, "notes.txt");
        Assert.True(SpinWait.SpinUntil(() => File.Exists(file), 60000), "the initial sync did not bring " + file);

        var link = Regex.Match(run.Call($"GetShareLinkRequest {{\"Path\":\"{file}\",\"IsFolder\":false}}", "<- GetShareLinkResponse"), "\"ShareLink\":\"([^\"]+)\"").Groups[1].Value;
        using var web = new HttpClient();
        Assert.Equal("hello from alice", web.GetStringAsync(link).Result);
        var settings = run.Call($"GetFileShareSettingsRequest {{\"Path\":\"{file}\"}}", "<- FileShareSettings");
        var id = Regex.Match(settings, "\"ShareId\":\"([^\"]+)\"").Groups[1].Value;

        Assert.Contains("\"HasError\":false", run.Call($"UpdateShareRequest {{\"ShareId\":\"{id}\",\"IsFolder\":false,\"Password\":{{\"HasPwd\":true,\"Pwd\":\"rabbit\"}},"
            + "\"RemainingDownloads\":{\"IsActive\":true,\"DownloadCount\":3},\"ValidityInDays\":{\"IsActive\":true,\"DaysToLive\":7}}", "<- ShareUpdated"));
        Assert.Contains("\"Password\":{\"HasPwd\":true,\"Pwd\":\"rabbit\"},\"RemainingDownloads\":{\"IsActive\":true,\"DownloadCount\":2},\"ValidityInDays\":{\"IsActive\":true,\"DaysToLive\":7}",
            run.Call($"GetFileShareSettingsRequest {{\"Path\":\"{file}\"}}", "<- FileShareSettings"));
        Assert.Equal(HttpStatusCode.Forbidden, web.GetAsync(link).Result.StatusCode);
        Assert.Equal("hello from alice", web.GetStringAsync(link + "?password=rabbit").Result);

        Assert.Contains("/share/", run.Call($"GetShareLinkRequest {{\"Path\":\"{folder}\",\"IsFolder\":true}}", "<- GetShareLinkResponse"));
        id = Regex.Match(run.Call($"GetFolderShareSettingsRequest {{\"Path\":\"{folder}\"}}", "<- FolderShareSettings"), "\"ShareId\":\"([^\"]+)\"").Groups[1].Value;
        Assert.Contains("\"HasError\":false", run.Call($"UpdateShareRequest {{\"ShareId\":\"{id}\",\"IsFolder\":true,\"IsWritable\":true,\"Password\":{{\"HasPwd\":true,\"Pwd\":\"hatter\"}},"
            + "\"ValidityInDays\":{\"IsActive\":false,\"DaysToLive\":0}}", "<- ShareUpdated"));
        var folderSettings = run.Call($"GetFolderShareSettingsRequest {{\"Path\":\"{folder}\"}}", "<- FolderShareSettings");
        Assert.Contains("\"Password\":{\"HasPwd\":true,\"Pwd\":\"hatter\"}", folderSettings);
        Assert.Contains("\"ValidityInDays\":{\"IsActive\":false,\"DaysToLive\":0},\"IsFolder\":false,\"IsWritable\":true", folderSettings);
    }
}
