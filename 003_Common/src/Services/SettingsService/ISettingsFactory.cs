namespace Common.Services.SettingsService
{
    /// <summary>
    /// Builds a Settings object that holds the defaults.
    /// </summary>
    public interface ISettingsFactory
    {
        Settings GetDefaultSettings();
    }
}
