/*
 * Extends the settings repository with a raw loader that deserializes the existing settings file
 * straight into MigrationSettings, proxy username and password included, for migration steps to
 * read.
 */
using Common.Adapter;
using Common.Logging;
using Common.Services.AppService;
using Common.Services.SettingsRepository;
using Common.Services.SettingsService;

namespace App.Core.Migrations;

public class MigrationSettingsRepository : SettingsRepository
{
    public MigrationSettingsRepository(ILogger logger, IFile file, IAppService appService, IPath path, ISettingsFactory settingsFactory, IJsonConvert jsonConvert) : base(logger, file, appService, path, settingsFactory, jsonConvert)
    {
    }

    /// <summary>
    /// Returns false with a fresh default MigrationSettings when no file exists at the settings
    /// path, so callers can skip migrating; otherwise deserializes the whole file text and returns
    /// true, letting read or parse errors propagate.
    /// </summary>
    public bool LoadSettingsToMigrate(out MigrationSettings migrationSettings)
    {
        var settingsFilePath = GetSettingsFilePath();
        if (!File.Exists(settingsFilePath))
        {
            migrationSettings = new MigrationSettings();
            return false;
        }

        var content = File.ReadAllText(settingsFilePath);
        migrationSettings = JSONConvert.DeserializeObject<MigrationSettings>(content);
        return true;
    }
}

/// <summary>
/// Property names must match the JSON keys of the stored file for deserialization to fill them.
/// </summary>
public class MigrationSettings : ISettings
{
    public int Culture { get; set; }
    public string AssemblyVersion { get; set; }
    public bool UseNoProxy { get; set; }
    public bool UseAutoProxy { get; set; }
    public bool UseManualProxy { get; set; }
    public bool UseProxyLogin { get; set; }
    public string ProxyServer { get; set; }
    public int ProxyPort { get; set; }
    public string LastKnownUser { get; set; }
    public bool UseShellExtensions { get; set; }
    public string ProxyUsername { get; set; }
    public string ProxyPassword { get; set; }
}
