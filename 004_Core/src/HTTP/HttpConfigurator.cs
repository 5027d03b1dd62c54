/*
 * Sets process-wide ServicePointManager defaults: TLS 1.2 for outgoing connections and no Expect:
 * 100-continue handshake.
 */
using System.Net;

namespace Core.HTTP;

public class HttpConfigurator : IHttpConfigurator
{
    public void Configure()
    {
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        ServicePointManager.Expect100Continue = false;
    }
}
