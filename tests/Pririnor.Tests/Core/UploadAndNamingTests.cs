/*
 * Tests the upload of one byte range and the helpers that pick names that do not clash, building
 * each service from Fake.Of objects. The upload test sends a range through a LocalApi and logs the
 * pause, throttle and progress calls into one shared list, so their order can be asserted together
 * with the request. The naming tests cover numbered copies of file names, reserved Windows device
 * names and the numbering of camera upload copies. Because of the collection attribute, xUnit does
 * not run these tests in parallel with other tests in the "IoCContainer" collection.
 */
using App.Core.CameraUpload;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using Core.API;
using Core.Services;
using Pririnor.Tests.Common;
using Xunit;

namespace Pririnor.Tests.Core;

[Collection("IoCContainer")]
public class UploadAndNamingTests
{
    /// <summary>
    /// This subclass fills the base constructor's logger with a fake, so each test passes in only
    /// the four services it controls.
    /// </summary>
    private class UploadService(IUploadRequestSizeService sizes, ITask task, IBaseApiService api, IUploadProgress progress)
        : BaseUploadService(Fake.Of<ILogger>(), sizes, task, api, progress);

    /// <summary>
    /// The test decides which names count as existing local members through the known predicate.
    /// The parentId argument is ignored.
    /// </summary>
    private class SafetyNameService(ISafeIoService io, Func<string, bool> known) : BaseSafetyNameService(Fake.Of<ILogger>(), io)
    {
        protected override bool HasExistingLocalMember(string name, long parentId) => known(name);
    }

    [Fact]
    public async Task A_range_is_sent_after_the_asked_pause_and_counted_for_throttling_and_progress()
    {
        // LocalApi keeps the requests the upload sends, and they are read back through Requests.
        // The using statement disposes it when the test ends.
        using var api = new LocalApi();
        var token = new AccessToken("tok", OAuthTokenType.Bearer, 3600);
        // This lambda puts the test token on the method and then runs it. It takes the place of
        // the API service's ExecuteWithAccessTokenAsync.
        Func<BaseMethod<FileResponse>, Task<FileResponse>> execute = m => { m.Token = token; return m.ExecuteAsync(); };
        var events = new List<string>();
        // Requests are limited to 3 bytes with a 25 ms pause. ShouldPerformPause is true only for
        // 25, so the pause is taken, and UpdateUploadedBytes logs each byte count it is given.
        var sizes = Fake.Of<IUploadRequestSizeService>(new Dictionary<string, object>
        {
            ["GetAllowedUploadRequestSize"] = new WebRequestLimitation { RequestSize = 3, PauseMilliseconds = 25 },
            ["ShouldPerformPause"] = (Func<long, bool>)(ms => ms == 25),
            ["UpdateUploadedBytes"] = (Action<long>)(n => events.Add($"throttle {n}")),
        });
        var task = Fake.Of<ITask>(new Dictionary<string, object>
            { ["Delay"] = (Func<int, CancellationToken, Task>)((ms, _) => { events.Add($"pause {ms}"); return Task.CompletedTask; }) });
        var progress = Fake.Of<IUploadProgress>(new Dictionary<string, object> { ["Report"] = (Action<int>)(n => events.Add($"progress {n}")) });

        // The call uploads bytes [1, 2, 3] for "p 1" at offset 10 with mtime 7.
        await new UploadService(sizes, task, Fake.Of<IBaseApiService>(new Dictionary<string, object> { ["ExecuteWithAccessTokenAsync"] = execute }), progress)
            .UploadRange(CancellationToken.None, "p 1", 10, [1, 2, 3], 7);

        var request = Assert.Single(api.Requests);
        // The pid is URL-escaped, so "p 1" is sent as "p%201".
        Assert.Equal(("PATCH", "/file?pid=p%201&offset=10&mtime=7"), (request.Method, request.PathAndQuery));
        Assert.Equal([1, 2, 3], request.Body);
        // The pause comes before the send. After it, the 3 bytes are counted once for throttling
        // and once for progress.
        Assert.Equal(["pause 25", "throttle 3", "progress 3"], events);
    }

    [Fact]
    public void Safety_names_skip_names_taken_on_disk_or_by_known_members_and_keep_the_extension()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(dir, "a.txt"), "");
        // Because "a (1).txt" is a directory, a folder with that name also blocks the file name.
        Directory.CreateDirectory(Path.Combine(dir, "a (1).txt"));
        var io = Fake.Of<ISafeIoService>(new Dictionary<string, object>
            { ["FileExists"] = (Func<string, bool>)File.Exists, ["DirectoryExists"] = (Func<string, bool>)Directory.Exists });
        var service = new SafetyNameService(io, name => name == "a (2).txt");

        // Trace: "a.txt" is on disk, "a (1).txt" is a directory and "a (2).txt" is a known member,
        // so the first free name is "a (3).txt". The ".txt" extension stays after the bracket.
        Assert.Equal(Path.Combine(dir, "a (3).txt"), service.GetSafetyFilePath("a.txt", 1, dir));
        // "d" is free, so the folder name comes back unchanged as a bare name, not a path.
        Assert.Equal("d", service.GetSafetyFolderName("d", 1, dir));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Reserved_device_names_fail_only_on_windows_also_with_an_extension()
    {
        // Builds the rule for a member with the given name and a faked OS version, and reports
        // whether validation fails.
        bool Fails(string name, PlatformID platform) => !new ReservedWindowsFileNameValidationRule(new LocalMember { Name = name },
            Fake.Of<IEnvironment>(new Dictionary<string, object> { ["OSVersion"] = new OperatingSystem(platform, new Version(10, 0)) })).Validate().IsValid;

        Assert.True(Fails("con.txt", PlatformID.Win32NT));
        Assert.True(Fails("COM1", PlatformID.Win32NT));
        // "console.txt" passes because only a whole device name in front of the extension counts.
        Assert.False(Fails("console.txt", PlatformID.Win32NT));
        Assert.False(Fails("CON", PlatformID.Unix));
    }

    [Fact]
    public void Camera_upload_copies_count_on_from_the_bracketed_number_with_or_without_a_space_before_it()
    {
        var finder = new CameraUploadNonConflictingNameFinder(Fake.Of<IFile>());

        // Counting goes on from the bracketed 3 to 4.
        Assert.Equal("IMG (4).jpg", finder.GetFileNameAndConflictNumber("/none", "IMG (3).jpg"));
        // A number without a space before its bracket still counts, and the result adds the space:
        // "IMG (4).jpg".
        Assert.Equal("IMG (4).jpg", finder.GetFileNameAndConflictNumber("/none", "IMG(3).jpg"));
    }
}
