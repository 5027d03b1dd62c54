namespace Common.Services.SettingsService
{
    /// <summary>
    /// The proxy part of the settings together with the proxy credentials, which the settings file
    /// does not hold.
    /// </summary>
    public class ProxySettings
    {
        public bool UseNoProxy { get; set; }
        public bool UseAutoProxy { get; set; }
        public bool UseManualProxy { get; set; }
        public bool UseProxyLogin { get; set; }
        public string ProxyServer { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyUsername { get; set; }
        public string ProxyPassword { get; set; }
    }
}
