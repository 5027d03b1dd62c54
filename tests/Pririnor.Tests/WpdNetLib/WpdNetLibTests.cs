/*
 * These tests point the PORTABLE_DEVICES_DIR environment variable at a temporary folder whose
 * subfolders act as devices, then wire a WpdManager by hand. They cover listing devices, reading
 * their information, loading the item tree, copying an item to a file, and parsing dates.
 * LoadDeviceInformation comes first, and item loading or copying takes the device object it
 * returns. The variable is process-wide state, so Dispose clears it and deletes the folder.
 */
using Common.Services;
using WpdNet.Lib.Exception;
using WpdNet.Lib.Misc;
using WpdNet.Lib.Model;
using WpdNet.Lib.Model.Properties;
using WpdNet.Lib.Services;
using Xunit;

namespace Pririnor.Tests.WpdNetLib;

/// <summary>021's services as AppCoreIoCConfig joins them, on stand-in devices: folders under PORTABLE_DEVICES_DIR.</summary>
public class WpdNetLibTests : IDisposable
{
    /// <summary>
    /// Records each requested delay and completes at once, so retry waits cost no time and a test
    /// can check how many there were and how long each was.
    /// </summary>
    private class RecordingTask : ITask
    {
        public List<int> Delays { get; } = new();
        public Task Delay(int millisecond) { Delays.Add(millisecond); return Task.CompletedTask; }
    }

    /// <summary>
    /// xUnit constructs this class once per test, so each test gets its own folder; Dispose deletes
    /// it.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("wpd-devices").FullName;
    private readonly string _phone;
    private readonly RecordingTask _task = new();
    private readonly WpdManager _manager;
    /// <summary>
    /// Local time with milliseconds, so the modification-time assertion compares the exact value
    /// written through File.SetLastWriteTime.
    /// </summary>
    private static readonly DateTime Taken = new(2021, 6, 7, 8, 9, 10, 123, DateTimeKind.Local);

    public WpdNetLibTests()
    {
        // Every immediate subfolder of this folder appears as a device, which is why Camera and
        // Phone are both listed.
        Environment.SetEnvironmentVariable("PORTABLE_DEVICES_DIR", _dir);
        Directory.CreateDirectory(Path.Combine(_dir, "Camera"));
        _phone = Path.Combine(_dir, "Phone");
        var camera = Directory.CreateDirectory(Path.Combine(_phone, "Internal storage", "DCIM", "Camera")).FullName;
        // 100,000 bytes cycling through 0 to 255, so the size assertion has a known value and the
        // copy comparison checks real content.
        File.WriteAllBytes(Path.Combine(camera, "IMG_0001.JPG"), Enumerable.Range(0, 100_000).Select(i => (byte)i).ToArray());
        File.SetLastWriteTime(Path.Combine(camera, "IMG_0001.JPG"), Taken);
        File.WriteAllText(Path.Combine(camera, "VID_0002.mp4"), "video");
        File.WriteAllText(Path.Combine(_phone, "Internal storage", "notes.txt"), "notes");

        // The same fetcher and property builder instances are passed to every service that takes
        // one.
        var fetcher = new DeviceContentFetcher();
        var properties = new PropertyBuilder(new DateTimeParser(), new PortableDeviceValuesReader());
        _manager = new WpdManager(properties, new DeviceConnector(), fetcher,
            new WpdContentLoader(properties, fetcher, new ConditionalPropertyBuilder()),
            new CimDeviceFinder(new ConsoleLogger(), new Win32DiskDriveSearcher()), new DeviceTransferor(fetcher), _task);
    }

    public void Dispose()
    {
        // Clears the process-wide variable so that later tests don't look at a deleted folder.
        Environment.SetEnvironmentVariable("PORTABLE_DEVICES_DIR", null);
        Directory.Delete(_dir, true);
    }

    [Fact]
    public void Lists_connected_devices_and_reads_their_information()
    {
        // Devices are listed by their full folder paths, which serve as their ids, with Camera
        // before Phone.
        Assert.Equal(new[] { Path.Combine(_dir, "Camera"), _phone }, _manager.GetConnectedDevices());

        var device = _manager.LoadDeviceInformation(_phone);
        Assert.Equal("Phone", device.ToString());
        Assert.Equal(ItemContentType.FunctionalObject, device.ContentType.Type);
        Assert.Equal(DeviceType.Generic, device.DeviceType.Type);
        // Values the folder can't supply fall back to Constants.UnknownString and a null
        // CimDevice.
        Assert.Equal(Constants.UnknownString, device.SerialNumber.Value);
        Assert.Null(device.CimDevice);
        Assert.False(device.IsConnected);

        // A devices folder that doesn't exist yields an empty list rather than an exception.
        Environment.SetEnvironmentVariable("PORTABLE_DEVICES_DIR", Path.Combine(_dir, "none"));
        Assert.Empty(_manager.GetConnectedDevices());
    }

    [Fact]
    public async Task Loads_the_content_tree_with_types_names_paths_sizes_and_dates()
    {
        var device = _manager.LoadDeviceInformation(_phone);
        // Loading the items leaves the device disconnected; only the copy in the next test turns
        // IsConnected true.
        await _manager.LoadDeviceItemsAsync(device, CancellationToken.None);
        Assert.False(device.IsConnected);

        // The single child is the storage folder. It has a plain NameProperty, an empty FullPath
        // and no size, and the paths below it are relative to it.
        var storage = Assert.Single(device.Children);
        Assert.Equal(ItemContentType.FunctionalObject, storage.ContentType.Type);
        Assert.IsType<NameProperty>(storage.Name);
        Assert.Equal(("Internal storage", ""), (storage.ToString(), storage.FullPath));
        Assert.Null(storage.Size);

        var sep = Path.DirectorySeparatorChar;
        var dcim = storage.Children[0];
        // Children come in the order DCIM then notes.txt, and the text file is typed as a generic
        // file with the extension "txt".
        Assert.Equal((ItemContentType.Folder, $"{sep}DCIM"), (dcim.ContentType.Type, dcim.FullPath));
        Assert.Equal((ItemContentType.GenericFile, "txt"), (storage.Children[1].ContentType.Type, storage.Children[1].Name.FileNameExtension));

        var files = dcim.Children.Single().Children;
        var image = files[0];
        // Files carry an AlternativeNameProperty, and the extension is lower-cased: IMG_0001.JPG
        // gives "jpg".
        Assert.Equal((ItemContentType.Image, "IMG_0001.JPG", "jpg"), (image.ContentType.Type, image.Name.Value, image.Name.FileNameExtension));
        Assert.IsType<AlternativeNameProperty>(image.Name);
        Assert.Equal($"{sep}DCIM{sep}Camera{sep}IMG_0001.JPG", image.FullPath);
        Assert.Equal(100_000, image.Size.Value);
        Assert.Equal(Taken, image.ModificationTime.Date);
        // The video's size of 5 is the length of the text "video" written in the constructor.
        Assert.Equal((ItemContentType.Video, 5L), (files[1].ContentType.Type, files[1].Size.Value));
    }

    [Fact]
    public async Task Copies_an_item_to_a_target_file_and_fails_on_unknown_items_and_unplugged_devices()
    {
        var device = _manager.LoadDeviceInformation(_phone);
        await _manager.LoadDeviceItemsAsync(device, CancellationToken.None);
        // Walks storage, DCIM and Camera, then takes the first file, IMG_0001.JPG.
        var image = device.Children[0].Children[0].Children[0].Children[0];
        var target = Path.Combine(_dir, "copy.jpg");

        // A successful copy returns true and leaves the device marked connected.
        Assert.True(await _manager.CopyFromDeviceToPathAsync(device, image.Id, target, CancellationToken.None));
        Assert.Equal(File.ReadAllBytes(Path.Combine(_phone, "Internal storage", "DCIM", "Camera", "IMG_0001.JPG")), File.ReadAllBytes(target));
        Assert.True(device.IsConnected);

        // An unknown object id raises WpdUnknownException without any retry wait.
        await Assert.ThrowsAsync<WpdUnknownException>(() => _manager.CopyFromDeviceToPathAsync(device, "missing.jpg", target, CancellationToken.None));
        Assert.Empty(_task.Delays);

        // The information is loaded before the folder is deleted, so the device object exists but
        // its folder doesn't.
        var unplugged = _manager.LoadDeviceInformation(_phone);
        Directory.Delete(_phone, true);
        await Assert.ThrowsAsync<WpdNotConnectedException>(() => _manager.CopyFromDeviceToPathAsync(unplugged, image.Id, target, CancellationToken.None));
        // A missing device is retried with three waits of 333 ms before WpdNotConnectedException
        // is thrown.
        Assert.Equal(new[] { 333, 333, 333 }, _task.Delays);
        await Assert.ThrowsAsync<WpdNotConnectedException>(() => _manager.LoadDeviceItemsAsync(unplugged, CancellationToken.None));
    }

    [Fact]
    public void Date_parser_takes_general_text_then_the_device_form_else_the_unix_epoch()
    {
        var parser = new DateTimeParser();
        // ISO-style text parses as general date text.
        Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7), parser.GetDate("2021-03-04T05:06:07"));
        // The device form uses slashes in the date, a colon before the time and milliseconds after
        // a dot: 2020/01/31:14:05:09.123 is 14:05:09.123 on 31 January 2020.
        Assert.Equal(new DateTime(2020, 1, 31, 14, 5, 9, 123), parser.GetDate("2020/01/31:14:05:09.123"));
        // Text that neither form parses falls back to the Unix epoch with Utc kind.
        var fallback = parser.GetDate(Constants.UnknownString);
        Assert.Equal((new DateTime(1970, 1, 1), DateTimeKind.Utc), (fallback, fallback?.Kind));
    }
}
