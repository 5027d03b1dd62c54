using Common.Infrastructure;

namespace Common.Services.SettingsService
{
    /// <summary>
    /// User settings: culture as an int, version string, proxy choice and details, last known user,
    /// and the shell extension toggle. The proxy mode is spread over three separate bools:
    /// UseNoProxy, UseAutoProxy and UseManualProxy.
    /// </summary>
    [NoIocRegistrationRequired]
    public interface ISettings
    {
        int Culture { get; set; }
        string AssemblyVersion { get; set; }
        bool UseNoProxy { get; set; }
        bool UseAutoProxy { get; set; }
        bool UseManualProxy { get; set; }
        bool UseProxyLogin { get; set; }
        string ProxyServer { get; set; }
        int ProxyPort { get; set; }
        string LastKnownUser { get; set; }
        bool UseShellExtensions { get; set; }
    }
}
