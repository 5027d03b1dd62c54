namespace Common.Services.SettingsService
{
    /// <summary>
    /// Extends ISettings with loading, saving, replacing and copying the full Settings.
    /// </summary>
    public interface ISettingsService : ISettings
    {
        void Load();
        void Save();
        void SetAndSaveSettings(Settings settings);
        Settings GetSettingsCopy();
    }
}
