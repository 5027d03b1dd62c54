/*
 * Checks that the settings store writes its defaults to settings.json in a temporary folder on
 * first use, keeps edits made through a copy away from the service until they are saved, and reads
 * saved values back after a restart. It also checks that a missing file or one that is not valid
 * JSON falls back to defaults. Each test builds fresh repositories over the same folder, so every
 * SettingsService or repository sees what earlier ones wrote.
 */
using Common.Adapter;
using Common.Adapter.PathTooLongValidator;
using Common.Logging;
using Common.Services;
using Common.Services.AppService;
using Common.Services.SettingsRepository;
using Common.Services.SettingsService;
using Xunit;

namespace Pririnor.Tests.Common;

public class SettingsTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own temporary folder, and Dispose removes it with its contents.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("settings").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Returns a new repository over _dir on each call, with the app version fixed at 2.6.0.0.
    /// Several instances share one file, which is how a restart is simulated.
    /// </summary>
    private SettingsRepository Repository()
    {
        var validator = new PathTooLongValidator();
        var appService = Fake.Of<IAppService>(new Dictionary<string, object> { ["LocalApplicationDataRepositoriesFolderPath"] = _dir });
        var versionService = Fake.Of<IAppVersionService>(new Dictionary<string, object> { ["GetVersion"] = "2.6.0.0" });
        return new SettingsRepository(Fake.Of<ILogger>(), new FileAdapter(validator), appService, new PathAdapter(validator),
            new SettingsFactory(versionService), new JsonConvertAdapter());
    }

    [Fact]
    public void Settings_start_from_stored_defaults_and_survive_a_restart()
    {
        var service = new SettingsService(Repository());
        Assert.True(service.UseAutoProxy);
        Assert.Equal("2.6.0.0", service.AssemblyVersion);
        Assert.True(File.Exists(Path.Combine(_dir, "settings.json")));

        // Edits to the copy leave the service untouched until SetAndSaveSettings.
        var copy = service.GetSettingsCopy();
        copy.UseAutoProxy = false;
        copy.UseManualProxy = true;
        copy.ProxyServer = "proxy.local";
        copy.ProxyPort = 3128;
        Assert.True(service.UseAutoProxy);
        service.SetAndSaveSettings(copy);
        // Changing the copy after saving must not alter what was stored, because the restarted
        // service below still reads port 3128.
        copy.ProxyPort = 1;

        var restarted = new SettingsService(Repository());
        restarted.Load();
        Assert.Equal((false, true, "proxy.local", 3128), (restarted.UseAutoProxy, restarted.UseManualProxy, restarted.ProxyServer, restarted.ProxyPort));

        restarted.LastKnownUser = "someone";
        restarted.Save();
        // ReplaceVersion rewrites the stored version, and LastKnownUser, saved just before, is
        // still read back with it.
        Repository().ReplaceVersion("2.7.0.0");
        Assert.Equal(("2.7.0.0", "someone"), (Repository().Load().AssemblyVersion, Repository().Load().LastKnownUser));
    }

    [Fact]
    public void Missing_or_unreadable_settings_are_reported_and_replaced_by_defaults()
    {
        var repository = Repository();
        // With no file yet, TryLoadSetting reports false with a null result, while Load throws an
        // I/O exception.
        Assert.False(repository.TryLoadSetting(out var missing));
        Assert.Null(missing);
        Assert.ThrowsAny<IOException>(() => repository.Load());

        File.WriteAllText(Path.Combine(_dir, "settings.json"), "{ not json");
        Assert.False(repository.TryLoadSetting(out _));
        // Building the service over an unreadable file replaces it with defaults, so the next
        // TryLoadSetting succeeds.
        var service = new SettingsService(repository);
        Assert.Equal("2.6.0.0", service.AssemblyVersion);
        Assert.True(repository.TryLoadSetting(out var replaced));
        Assert.True(replaced.UseShellExtensions);
    }
}
