/*
 * Forwards IWebRequest members to the System.Net.WebRequest statics, so DefaultWebProxy reads and
 * writes the process-wide setting shared by all requests.
 */
using System;
using System.Net;

namespace Common.Adapter.WebRequest
{
    public class WebRequestAdapter : IWebRequest
    {
        public IWebProxy DefaultWebProxy
        {
            get => System.Net.WebRequest.DefaultWebProxy;
            set => System.Net.WebRequest.DefaultWebProxy = value;
        }

        public System.Net.WebRequest Create(string requestUriString)
        {
            return System.Net.WebRequest.Create(requestUriString);
        }


        public IJsonWebRequest CreateJson(string requestUriString)
        {
            // The string is parsed into a Uri first, so a malformed address throws
            // UriFormatException before any request exists; the UTF-8 JSON content type is set
            // before wrapping.
            var request = System.Net.WebRequest.Create(new Uri (requestUriString));
            request.ContentType = "application/json; charset=utf-8";
            return new JsonWebRequestWrapper(request);
        }

        public bool RegisterPrefix(string prefix, IWebRequestCreate creator)
        {
            return System.Net.WebRequest.RegisterPrefix(prefix, creator);
        }

        public IWebProxy GetSystemWebProxy()
        {
            return System.Net.WebRequest.GetSystemWebProxy();
        }
    }
}
