/*
 * Exposes a WebException's status and response through IWebException, turning the response into an
 * adapter chosen by its runtime type.
 */
using System.Net;

namespace Common.Adapter;

public class WebExceptionFactory : IWebExceptionFactory
{
    public IWebException NewWebException(WebException webException) => new WebExceptionAdapter(webException);
}

public class WebExceptionAdapter : IWebException
{
    private readonly WebException _webException;

    public WebExceptionAdapter(WebException webException)
    {
        _webException = webException;
    }

    public WebExceptionStatus Status => _webException.Status;

    /// <summary>
    /// An HTTP response comes as IHttpWebResponse; null when the exception carries none.
    /// </summary>
    public IWebResponse Response => _webException.Response switch
    {
        null => null,
        HttpWebResponse http => new HttpWebResponseAdapter(http),
        _ => new WebResponseAdapter()
    };
}

/// <summary>
/// Carries nothing; it is used for a response that is not an HTTP response, so callers can test for
/// IHttpWebResponse to tell the two cases apart.
/// </summary>
public class WebResponseAdapter : IWebResponse
{
}

public class HttpWebResponseAdapter : WebResponseAdapter, IHttpWebResponse
{
    private readonly HttpWebResponse _response;

    public HttpWebResponseAdapter(HttpWebResponse response)
    {
        _response = response;
    }

    /// <summary>
    /// The HTTP status code, such as 404 for a missing resource.
    /// </summary>
    public HttpStatusCode StatusCode => _response.StatusCode;
}
