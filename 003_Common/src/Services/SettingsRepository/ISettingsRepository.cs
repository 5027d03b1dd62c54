using Common.Services.SettingsService;

namespace Common.Services.SettingsRepository
{
    /// <summary>
    /// Loads, saves and creates default Settings. TryLoadSetting returns a bool alongside the out
    /// Settings.
    /// </summary>
    public interface ISettingsRepository
    {
        Settings Load();
        void Save(Settings settings);
        void ReplaceVersion(string toVersion);
        bool TryLoadSetting(out Settings settings);
        Settings CreateDefaultSettings();
    }
}
