using System.Collections.Generic;
using System.Drawing;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Pririnor.Tests.App;

/// <summary>
/// Joins the AppRun collection, so these tests never run beside another app run.
/// </summary>
[Collection("AppRun")]
public class CryptJobsTests
{
    /// <summary>
    /// J9's key half as the user runs it, signed in as alice: a key refused for a password typed
    /// twice unalike, then made and backed up; its QR code holds the key file; exported, imported
    /// (a wrong password refused), its password changed (not when its backup can't be written), and
    /// deleted.
    /// </summary>
    [Fact]
    public void The_app_makes_shows_exports_imports_re_protects_and_deletes_the_crypt_key()
    {
        using var run = new AppRun(ownServer: true);
        run.Start();
        run.SignInAndSetUpSync();
        var backup = Directory.CreateDirectory(Path.Combine(run.Root, "keys")).FullName;
        // Where the app keeps alice's key file in the run's home; the checks below read it
        // directly.
        var keyFile = Path.Combine(run.DataFolder, "alice", "userkey.k");

        // Password and repeat differ only in case, so the comparison is case-sensitive; the
        // refused request must leave no key file, as the next line checks.
        Assert.Contains("\"Errors\":[\"PasswordDoesNotMatch\"]",
            run.Call($"CreateKey {{\"Password\":\"one\",\"PasswordRepeat\":\"One\",\"BackupDirectory\":\"{backup}\"}}", "<- CreateKeyResponse"));
        Assert.False(File.Exists(keyFile));
        Assert.Contains("\"Errors\":[]",
            run.Call($"CreateKey {{\"Password\":\"one\",\"PasswordRepeat\":\"one\",\"BackupDirectory\":\"{backup}\"}}", "<- CreateKeyResponse"));
        // A successful CreateKey writes a byte-for-byte copy of the key file into the backup
        // folder under the same name.
        Assert.Equal(File.ReadAllBytes(keyFile), File.ReadAllBytes(Path.Combine(backup, "userkey.k")));

        // The PNG is the text between the third and fourth quote of the answer line, that is, the
        // value of its first JSON property.
        var png = run.Call("GetKeyAsQrCode {\"Width\":240,\"Height\":240}", "<- CryptKeyResponseData").Split('"')[3];
        // The code must hold the key file's bytes as base64, so the QR code carries the whole key.
        Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(keyFile)), ReadQrCode(Convert.FromBase64String(png)));

        var export = Path.Combine(backup, "export");
        Directory.CreateDirectory(export);
        Assert.Contains("\"Errors\":[]", run.Call($"ExportKey {{\"ExportPath\":\"{export}\"}}", "<- ExportKeyResponse"));
        // Importing the exported file checks its password: two is refused, and one, the password
        // it was made with, succeeds.
        Assert.Contains("\"Error\":\"PasswordInvalid\"",
            run.Call($"ImportCryptKey {{\"KeyFilePath\":\"{export}/userkey.k\",\"Password\":\"two\"}}", "<- ImportKeyResponse"));
        Assert.Contains("\"Success\":true",
            run.Call($"ImportCryptKey {{\"KeyFilePath\":\"{export}/userkey.k\",\"Password\":\"one\"}}", "<- ImportKeyResponse"));

        // With a wrong old password the change is refused, although the backup folder is usable.
        Assert.Contains("\"Error\":\"PasswordInvalid\"", run.Call(
            $"ChangeCryptKeyPassword {{\"OldPassword\":\"two\",\"NewPassword\":\"three\",\"NewPasswordRepeat\":\"three\",\"ExportCryptKeyPath\":\"{backup}\"}}", "<- CryptKeyPasswordChanged"));
        // A backup folder that can't be made (below a file) fails the change and leaves the key's password as it was.
        Assert.Contains("\"Error\":\"Unknown\"", run.Call(
            $"ChangeCryptKeyPassword {{\"OldPassword\":\"one\",\"NewPassword\":\"four\",\"NewPasswordRepeat\":\"four\",\"ExportCryptKeyPath\":\"{keyFile}/keys\"}}", "<- CryptKeyPasswordChanged"));
        // This change rewrites backup/userkey.k, so the imports below refuse the old password one
        // there and accept three.
        Assert.Contains("\"Success\":true", run.Call(
            $"ChangeCryptKeyPassword {{\"OldPassword\":\"one\",\"NewPassword\":\"three\",\"NewPasswordRepeat\":\"three\",\"ExportCryptKeyPath\":\"{backup}\"}}", "<- CryptKeyPasswordChanged"));
        Assert.Contains("\"Error\":\"PasswordInvalid\"",
            run.Call($"ImportCryptKey {{\"KeyFilePath\":\"{backup}/userkey.k\",\"Password\":\"one\"}}", "<- ImportKeyResponse"));
        Assert.Contains("\"Success\":true",
            run.Call($"ImportCryptKey {{\"KeyFilePath\":\"{backup}/userkey.k\",\"Password\":\"three\"}}", "<- ImportKeyResponse"));

        // DeleteKey removes the key file from the data folder itself.
        Assert.Contains("\"KeyDeletedSuccessful\":true", run.Call("DeleteKey", "<- DeleteKeyResponse"));
        Assert.False(File.Exists(keyFile));
    }

    /// <summary>
    /// J9's containers and J3's encrypted half: a container refused for a name with a slash, then
    /// made; a file put into it is stored on the server under an encrypted name and content; the
    /// server going back to its first version (another client) comes back plain; the container is
    /// counted, exported decrypted, and deleted locally.
    /// </summary>
    [Fact]
    public void The_app_keeps_a_containers_files_encrypted_on_the_server_and_plain_locally()
    {
        using var run = new AppRun(ownServer: true);
        run.Start();
        run.SignInAndSetUpSync();
        var root = run.Root;
        var sync = Path.Combine(root, "sync");
        run.Call($"CreateKey {{\"Password\":\"one\",\"PasswordRepeat\":\"one\",\"BackupDirectory\":\"{root}\"}}", "<- CreateKeyResponse");

        // A name holding a slash is refused with PathInvalid.
        Assert.Contains("PathInvalid", run.Call("CreateContainer {\"Name\":\"a/b\",\"Folder\":\"\",\"OpenExplorer\":false}", "<- CreateContainerResponse"));
        Assert.Contains("\"Errors\":[]", run.Call("CreateContainer {\"Name\":\"Vault\",\"Folder\":\"\",\"OpenExplorer\":false}", "<- CreateContainerResponse"));
        var ini = Path.Combine(sync, "Vault", "desktop.ini");
        // The container's server folder is named by the CryptId line of its desktop.ini, and [8..]
        // strips the eight characters of "CryptId=". Until retries while the file or the line is
        // missing, because both cases yield null.
        var container = "/users/alice/" + Until(() => File.Exists(ini) ? File.ReadAllLines(ini).SingleOrDefault(l => l.StartsWith("CryptId="))?[8..] : null);
        using var api = Api(run.ServerAddress);
        // The container's desktop.ini, which the sync keeps with every folder, is stored first.
        var before = Until(() => Files(api, container) is { } files && files.Keys.Any(k => k.EndsWith(".0.d")) ? files : null);
        var secret = Path.Combine(sync, "Vault", "secret.txt");
        File.WriteAllText(secret, "top secret one");
        // Waits for exactly one new .0.d file beside those in before. The list pattern [var one]
        // matches only a single element; otherwise the default pair, whose key is null, keeps
        // Until polling.
        var stored = Until(() => Files(api, container)?.Where(f => f.Key.EndsWith(".0.d") && !before.ContainsKey(f.Key)).ToList() is [var one] ? one : default);
        // Neither the stored name nor its bytes may show the plain name or text.
        Assert.DoesNotContain("secret", stored.Key);
        Assert.DoesNotContain("top secret", Encoding.Latin1.GetString(stored.Value));

        File.WriteAllText(secret, "top secret, second");
        // Until on a bool polls until true: here, until the server copy differs from the first
        // upload, meaning the second write has been synced.
        Until(() => !Files(api, container)[stored.Key].SequenceEqual(stored.Value));
        // The sync run that stored it has ended before the other client writes.
        Until(() => run.Call("RegisterToSyncStateUpdates", "<- SyncStateUpdate").Contains("Inactive"));
        // Putting the first version back as another client must bring the local file back as plain
        // text.
        Put(api, container, stored.Key, stored.Value);
        Until(() => File.ReadAllText(secret) == "top secret one");

        Assert.Contains("\"ContainerCount\":1", run.Call("GetLocalCryptContainerCount", "<- LocalCryptContainerCountResponse"));
        // The export keeps the sync folder's name and the container path below the chosen folder,
        // giving root/plain/sync/Vault/secret.txt.
        Assert.Contains("\"Errors\":[]", run.Call($"DecryptData {{\"ExportPath\":\"{root}\",\"ExportFolderName\":\"plain\"}}", "<- DecryptDataResponse"));
        Assert.Equal("top secret one", File.ReadAllText(Path.Combine(root, "plain", "sync", "Vault", "secret.txt")));
        // The answer lists entries whose deletion failed; an empty list plus the missing folder
        // show the container was removed locally.
        Assert.Contains("\"DeletionFailedEntries\":[]",
            run.Call($"DeleteCryptEntries {{\"DeletionFailedEntries\":[\"{sync}/Vault\"]}}", "<- DeleteCryptEntriesResponse"));
        Assert.False(Directory.Exists(Path.Combine(sync, "Vault")));
    }

    /// <summary>
    /// J3's encrypted half on a second device: with the key imported before the sync is set up, a
    /// container's file in a sub-folder comes down plain.
    /// </summary>
    [Fact]
    public void Another_device_with_the_key_gets_a_containers_files_plain()
    {
        // This run owns the storage server; stopping its app later leaves that server running for
        // the second device.
        using var first = new AppRun(ownServer: true);
        first.Start();
        first.SignInAndSetUpSync();
        Assert.Contains("\"Errors\":[]", first.Call($"CreateKey {{\"Password\":\"one\",\"PasswordRepeat\":\"one\",\"BackupDirectory\":\"{first.Root}\"}}", "<- CreateKeyResponse"));
        Assert.Contains("\"Errors\":[]", first.Call("CreateContainer {\"Name\":\"Vault\",\"Folder\":\"\",\"OpenExplorer\":false}", "<- CreateContainerResponse"));
        var ini = Path.Combine(first.Root, "sync", "Vault", "desktop.ini");
        var container = "/users/alice/" + Until(() => File.Exists(ini) ? File.ReadAllLines(ini).SingleOrDefault(l => l.StartsWith("CryptId="))?[8..] : null);
        Directory.CreateDirectory(Path.Combine(first.Root, "sync", "Vault", "Sub"));
        File.WriteAllText(Path.Combine(first.Root, "sync", "Vault", "Sub", "deep.txt"), "deep secret");
        using var api = Api(first.ServerAddress);
        // Waits until some sub-folder of the container on the server holds a .0.d file, so the
        // sub-folder's file is stored before the first app stops.
        Until(() => Folders(api, container).Any(sub => Files(api, container + "/" + sub)?.Keys.Any(k => k.EndsWith(".0.d")) == true));
        first.Stop();

        using var second = new AppRun();
        // AppRun applies Settings after PRIRINOR_SERVER, so this entry points the app at the first
        // run's server. second.ServerAddress still holds the default, which is why LoginCode gets
        // the address explicitly.
        second.Settings["PRIRINOR_SERVER"] = first.ServerAddress;
        second.Start();
        second.Call($"LoginRequest {{\"LoginCode\":\"{AppRun.LoginCode(first.ServerAddress)}\"}}", "<- LoginResponse");
        // Repeated until it answers success; the file is the backup CreateKey wrote into the first
        // run's folder.
        Until(() => second.Call($"ImportCryptKey {{\"KeyFilePath\":\"{first.Root}/userkey.k\",\"Password\":\"one\"}}", "<- ImportKeyResponse").Contains("\"Success\":true"));
        var tree = second.Call("GetInitialOnBoardingTreeViewData", "<- INITIAL_SYNC_TREE_VIEW_DATA");
        var sync = Directory.CreateDirectory(Path.Combine(second.Root, "sync")).FullName;
        // The Nodes array is cut from the tree answer, from just after "Nodes": up to the last two
        // characters, the same way SignInAndSetUpSync does it.
        second.Call($"SetUpInitialSyncRequest {{\"SyncFolderPath\":\"{sync}\",\"IsActive\":true,\"Nodes\":{tree[(tree.IndexOf("\"Nodes\":") + 8)..^2]},\"IsResync\":false}}",
            "<- INITIAL_SYNC_SETUP_RESPONSE");
        second.Call("SetConsent {\"SendUserStatistics\":false,\"SendMarketingMessages\":false}", "-> SetConsent done");
        var deep = Path.Combine(sync, "Vault", "Sub", "deep.txt");
        // Passes only when the file comes down with its plain text below the container's
        // sub-folder.
        Until(() => File.Exists(deep) && File.ReadAllText(deep) == "deep secret");
    }

    /// <summary>The storage stand-in's API as another client of alice's uses it.</summary>
    private static HttpClient Api(string server)
    {
        var api = new HttpClient { BaseAddress = new Uri(server) };
        // A fresh login code is traded for a bearer token, which every later request of this
        // client sends.
        var token = api.PostAsync("/oauth2/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "authorization_code", ["code"] = AppRun.LoginCode(server)
        })).Result.Content.ReadAsStringAsync().Result;
        api.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", JsonDocument.Parse(token).RootElement.GetProperty("access_token").GetString());
        return api;
    }

    /// <summary>The files in a server folder with their bytes, or null while it is missing.</summary>
    private static Dictionary<string, byte[]> Files(HttpClient api, string folder)
    {
        // Any unsuccessful status, such as a folder not made yet, gives null, which Until treats
        // as not yet.
        var response = api.GetAsync("/2.1/dir?path=" + Uri.EscapeDataString(folder)).Result;
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        // Keeps only members of type file and downloads each in full by its path, keyed by name so
        // callers compare by name.
        return JsonDocument.Parse(response.Content.ReadAsStringAsync().Result).RootElement.GetProperty("members").EnumerateArray()
            .Where(m => m.GetProperty("type").GetString() == "file")
            .ToDictionary(m => m.GetProperty("name").GetString(),
                m => api.GetByteArrayAsync("/2.1/file?path=" + Uri.EscapeDataString(m.GetProperty("path").GetString())).Result);
    }

    private static IEnumerable<string> Folders(HttpClient api, string folder)
    {
        var response = api.GetAsync("/2.1/dir?path=" + Uri.EscapeDataString(folder)).Result;
        // Unlike Files, a missing folder gives an empty list here, so Any in the caller stays
        // false.
        return !response.IsSuccessStatusCode ? [] : JsonDocument.Parse(response.Content.ReadAsStringAsync().Result).RootElement.GetProperty("members")
            .EnumerateArray().Where(m => m.GetProperty("type").GetString() == "dir").Select(m => m.GetProperty("name").GetString()).ToList();
    }

    private static void Put(HttpClient api, string folder, string name, byte[] bytes)
    {
        var content = new ByteArrayContent(bytes);
        content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        // Sends the raw bytes with the current time as Unix-seconds mtime; a failing status
        // throws.
        api.PutAsync($"/2.1/file?dir={Uri.EscapeDataString(folder)}&name={name}&mtime={DateTimeOffset.UtcNow.ToUnixTimeSeconds()}", content).Result.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Polls every 300 ms for up to 60 s until the value differs from default(T), then returns it.
    /// Default means null for objects, false for bool, and a null-keyed pair for KeyValuePair. Past
    /// the deadline it throws TimeoutException.
    /// </summary>
    private static T Until<T>(Func<T> value)
    {
        var until = DateTime.UtcNow.AddSeconds(60);
        T result;
        while (EqualityComparer<T>.Default.Equals(result = value(), default))
        {
            if (DateTime.UtcNow > until)
            {
                throw new TimeoutException();
            }
            Thread.Sleep(300);
        }
        return result;
    }

    private static string ReadQrCode(byte[] png)
    {
        using var bitmap = new Bitmap(new MemoryStream(png));
        // One byte per pixel, row by row at index y * Width + x; for example, pixel (3, 1) of a
        // 240-wide image lands at 243.
        var gray = new byte[bitmap.Width * bitmap.Height];
        for (var y = 0; y < bitmap.Height; y++)
        {
            for (var x = 0; x < bitmap.Width; x++)
            {
                // The red channel serves as the gray level.
                gray[y * bitmap.Width + x] = bitmap.GetPixel(x, y).R;
            }
        }
        // Gray8 tells ZXing that each byte is already a luminance value.
        var source = new RGBLuminanceSource(gray, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.Gray8);
        // The app draws the bare code, so it is read as one; finding it as in a photo misses now and then.
        var pure = new Dictionary<DecodeHintType, object> { [DecodeHintType.PURE_BARCODE] = true };
        return new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source)), pure).Text;
    }
}
