/*
 * Extends IWebResponse with the HTTP status code of the response.
 */
using System.Net;

namespace Common.Adapter
{
    public interface IHttpWebResponse : IWebResponse
    {
        HttpStatusCode StatusCode { get; }
    }
}
