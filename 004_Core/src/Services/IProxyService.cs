/*
 * Applies and reads proxy configuration. It tries settings asynchronously and returns a bool
 * outcome, builds a manual IWebProxy, supplies a SuperSocket proxy for the web-socket client,
 * switches settings to no proxy or auto proxy, and converts ISettings into ProxySettings.
 */
using System.Threading.Tasks;
using System.Net;
using Common.Services.SettingsService;
using SuperSocket.ClientEngine.Proxy;

namespace Core.Services
{
    public interface IProxyService
    {
        Task<bool> TryToApplyProxySettings(ProxySettings settings);

        void ApplyWebProxyIfValid();

        IWebProxy GetManualProxy(ProxySettings settings);

        HttpConnectProxy GetWebSocketClientProxy();

        void SetNoProxy(Settings settings);

        void SetAutoProxy(Settings settings);

        ProxySettings GetProxySettings();

        ProxySettings SettingsToProxySettings(ISettings settings);
    }
}
