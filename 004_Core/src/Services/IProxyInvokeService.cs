/*
 * Creates a SuperSocket HTTP CONNECT proxy for an endpoint and looks up the default proxy URI for
 * a target URI.
 */
using System;
using System.Net;
using SuperSocket.ClientEngine.Proxy;

namespace Core.Services
{
    public interface IProxyInvokeService
    {
        HttpConnectProxy CreateHttpConnectProxy(EndPoint ipEndPoint);
        Uri GetDefaultProxy(Uri targetUri);
    }
}
