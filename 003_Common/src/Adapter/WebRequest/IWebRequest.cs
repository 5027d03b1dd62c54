/*
 * Wraps WebRequest statics: the process-wide default proxy, request creation, JSON request
 * creation, prefix registration and system proxy lookup.
 */
using System.Net;

namespace Common.Adapter.WebRequest
{
    public interface IWebRequest
    {
        IWebProxy DefaultWebProxy { get; set; }

        System.Net.WebRequest Create(string requestUriString);

        IJsonWebRequest CreateJson(string requestUriString);

        bool RegisterPrefix(string prefix, IWebRequestCreate creator);

        IWebProxy GetSystemWebProxy();
    }
}
