/*
 * Sends a prepared WebRequest and returns the whole response body as one string.
 */
using System.IO;
using System.Net;
using Common.Infrastructure;

namespace Common.Adapter.WebRequest
{
    [NoIocRegistrationRequired]
    public class JsonWebRequestWrapper : IJsonWebRequest
    {
        private readonly System.Net.WebRequest _request;

        public JsonWebRequestWrapper(System.Net.WebRequest request)
        {
            _request = request;
        }

        public string GetJson()
        {
            // The using block disposes the response once the body has been read, releasing its
            // stream and connection.
            using (var httpWebResponse = (HttpWebResponse)_request.GetResponse())
            {
                var responseStream = httpWebResponse.GetResponseStream();
                // A missing body stream yields an empty string rather than null, so callers can
                // always treat the result as text.
                if (responseStream == null)
                    return string.Empty;

                using (StreamReader reader = new StreamReader(responseStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
