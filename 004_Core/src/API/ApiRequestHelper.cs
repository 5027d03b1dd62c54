/*
 * Builds HttpWebRequest objects for API calls from either a Uri or a string URL. The authorized
 * factories first add an Authorization header built from a token. Both the authorized and
 * unauthorized factories then go through one shared step that sets the user agent, the form
 * content type and the HTTP method. The user agent provider is resolved from the IoC container on
 * first use and then shared by every request. A small Guard helper rejects null arguments.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Autofac;
using Common;
using Common.IoC;
using Core.Services;

namespace Core.API
{
    public class ApiRequestHelper
    {
        private static IUserAgentProvider _userAgentProvider;
        /// <summary>
        /// Resolves the provider on first access and reuses it afterwards, so the container must be
        /// built before any request is created.
        /// </summary>
        private static IUserAgentProvider UserAgentProvider
        {
            get
            {
                if (_userAgentProvider == null)
                    _userAgentProvider = IoCContainer.Container.Resolve<IUserAgentProvider>();

                return _userAgentProvider;
            }
        }

        public static HttpWebRequest CreateUnauthorizedRequest(Uri uri, HttpMethod method)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            return CreateBaseRequest(request, method);
        }

        public static HttpWebRequest CreateUnauthorizedRequest(string url, HttpMethod method)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            return CreateBaseRequest(request, method);
        }

        public static HttpWebRequest CreateRequest(Uri uri, BaseToken token, HttpMethod method)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            return CreateAuthorizedBaseRequest(request, token, method);
        }

        public static HttpWebRequest CreateRequest(string url, BaseToken token, HttpMethod method)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            return CreateAuthorizedBaseRequest(request, token, method);
        }

        private static HttpWebRequest CreateAuthorizedBaseRequest(HttpWebRequest request, BaseToken token, HttpMethod method)
        {
            Guard.ArgumentNull(token, "token");
            // The value is the token type's string form, a space, then the Base64 of the UTF-8
            // bytes of token.ToString(); for example, a token whose ToString() is "abc" yields
            // "TYPE YWJj".
            request.Headers[HttpRequestHeader.Authorization] = $"{token.Type.ConvertToString()} {Convert.ToBase64String(Encoding.UTF8.GetBytes(token.ToString()))}";
            return CreateBaseRequest(request, method);
        }

        private static HttpWebRequest CreateBaseRequest(HttpWebRequest request, HttpMethod method)
        {
            request.UserAgent = UserAgentProvider.GetUserAgent();
            // Every request declares a form-urlencoded body, GET and DELETE included, which
            // matches the key=value pairs joined by & that Utils.BuildPostArgs produces.
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = method.ToString();

            return request;
        }
    }
    /// <summary>
    /// Throws ArgumentNullException carrying paramName when target is null; for a non-nullable
    /// value type the check never fires.
    /// </summary>
    public static class Guard
    {
        public static void ArgumentNull<T>(T target, string paramName)
        {
            if (target == null)
                throw new System.ArgumentNullException(paramName);
        }
    }
}
