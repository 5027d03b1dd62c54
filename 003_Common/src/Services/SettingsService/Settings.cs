namespace Common.Services.SettingsService
{
    /// <summary>
    /// The app settings as stored in settings.json. Proxy credentials are not here: they live in
    /// the credential store (IAppCredentials).
    /// </summary>
    public class Settings : ISettings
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

        public Settings Clone()
        {
            return (Settings)MemberwiseClone();
        }
    }
}
