using System.Net;
using SuperSocket.ClientEngine.Proxy;

namespace Core.Services;

public class ProxyInvokeService : IProxyInvokeService
{
    public HttpConnectProxy CreateHttpConnectProxy(EndPoint ipEndPoint) => new(ipEndPoint);

    /// <summary>
    /// The system proxy for the address; the address itself when it is reached directly.
    /// </summary>
    public Uri GetDefaultProxy(Uri targetUri) => WebRequest.GetSystemWebProxy().GetProxy(targetUri);
}
