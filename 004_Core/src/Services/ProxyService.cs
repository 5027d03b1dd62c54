/*
 * Reads the proxy flags and server data from the settings service and the proxy login from the app
 * credentials. It turns them into an IWebProxy for web requests or into an HTTP CONNECT proxy for
 * the web socket, and installs the web proxy as the default of the web request adapter.
 * TryToApplyProxySettings installs a proxy only after an API reachability check through that proxy
 * succeeds. ApplyWebProxyIfValid installs the stored settings without that check but refuses a
 * manual proxy that has no server or port.
 */
using System.Net;
using Common.AppCredentialManagement;
using Common.Adapter.WebRequest;
using Common.Logging;
using Common.Services.SettingsService;
using SuperSocket.ClientEngine.Proxy;

namespace Core.Services;

/// <summary>
/// Turns the proxy settings into the proxy every web request and the web socket use: none, the
/// system's (auto) or the manual server with its optional login.
/// </summary>
public class ProxyService : IProxyService
{
    private readonly ISettingsService _settingsService;
    private readonly IAppCredentials _appCredentials;
    private readonly IWebRequest _webRequest;
    private readonly IInternetConnectionService _internetConnectionService;
    private readonly IProxyInvokeService _proxyInvokeService;
    private readonly ILogger _logger;

    public ProxyService(ISettingsService settingsService, IAppCredentials appCredentials, IWebRequest webRequest,
        IInternetConnectionService internetConnectionService, IProxyInvokeService proxyInvokeService, ILogger logger)
    {
        _settingsService = settingsService;
        _appCredentials = appCredentials;
        _webRequest = webRequest;
        _internetConnectionService = internetConnectionService;
        _proxyInvokeService = proxyInvokeService;
        _logger = logger;
    }

    /// <summary>
    /// The proxy is put in force only when the API can be reached through it.
    /// </summary>
    public async Task<bool> TryToApplyProxySettings(ProxySettings settings)
    {
        var proxy = ToWebProxy(settings);
        if (!await _internetConnectionService.IsApiAvailable(proxy))
        {
            _logger.Warn("API not reachable with the given proxy settings; they are not applied");
            return false;
        }

        _webRequest.DefaultWebProxy = proxy;
        return true;
    }

    public void ApplyWebProxyIfValid()
    {
        var settings = GetProxySettings();
        // Only an enabled manual proxy is checked here. A manual proxy with port 0 returns early,
        // while an auto proxy with port 0 still installs the system proxy.
        if (settings.UseManualProxy && !IsValidManualProxy(settings))
        {
            _logger.Warn("Manual proxy without server or port; the proxy is left as it is");
            return;
        }

        _webRequest.DefaultWebProxy = ToWebProxy(settings);
    }

    public IWebProxy GetManualProxy(ProxySettings settings)
    {
        var proxy = new WebProxy(settings.ProxyServer, settings.ProxyPort);
        // Credentials are attached only when proxy login is on; otherwise the proxy has none,
        // whatever username and password the settings hold.
        if (settings.UseProxyLogin)
        {
            proxy.Credentials = new NetworkCredential(settings.ProxyUsername, settings.ProxyPassword);
        }

        return proxy;
    }

    /// <summary>
    /// Only a manual proxy is used for the web socket; null means a direct connection.
    /// </summary>
    public HttpConnectProxy GetWebSocketClientProxy()
    {
        var settings = GetProxySettings();
        // An enabled manual proxy that has no server or port also gives null.
        if (!settings.UseManualProxy || !IsValidManualProxy(settings))
        {
            return null;
        }

        return _proxyInvokeService.CreateHttpConnectProxy(new DnsEndPoint(settings.ProxyServer, settings.ProxyPort));
    }

    /// <summary>
    /// Clears the other two modes so that just one proxy flag stays set; the stored server, port
    /// and login are left untouched.
    /// </summary>
    public void SetNoProxy(Settings settings)
    {
        settings.UseNoProxy = true;
        settings.UseAutoProxy = false;
        settings.UseManualProxy = false;
    }

    public void SetAutoProxy(Settings settings)
    {
        settings.UseNoProxy = false;
        settings.UseAutoProxy = true;
        settings.UseManualProxy = false;
    }

    public ProxySettings GetProxySettings()
    {
        // The settings service itself is passed in as ISettings; the login comes from the app
        // credentials because SettingsToProxySettings copies no username or password.
        var proxySettings = SettingsToProxySettings(_settingsService);
        proxySettings.ProxyUsername = _appCredentials.GetProxyUsername();
        proxySettings.ProxyPassword = _appCredentials.GetProxyPassword();
        return proxySettings;
    }

    public ProxySettings SettingsToProxySettings(ISettings settings) => new()
    {
        UseNoProxy = settings.UseNoProxy,
        UseAutoProxy = settings.UseAutoProxy,
        UseManualProxy = settings.UseManualProxy,
        UseProxyLogin = settings.UseProxyLogin,
        ProxyServer = settings.ProxyServer,
        ProxyPort = settings.ProxyPort,
    };

    private static bool IsValidManualProxy(ProxySettings settings) =>
        !string.IsNullOrWhiteSpace(settings.ProxyServer) && settings.ProxyPort > 0;

    /// <summary>
    /// If both flags are set, the manual proxy wins over the auto proxy; if neither is set, the
    /// result is null.
    /// </summary>
    private IWebProxy ToWebProxy(ProxySettings settings)
    {
        if (settings.UseManualProxy)
        {
            return GetManualProxy(settings);
        }

        return settings.UseAutoProxy ? WebRequest.GetSystemWebProxy() : null;
    }
}
