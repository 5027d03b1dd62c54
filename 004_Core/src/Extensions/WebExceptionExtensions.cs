/*
 * Converts a WebException, or its IWebException adapter, into an ApiException carrying an error
 * state and the numeric HTTP status. Both overloads use the same steps: null gives None with
 * status 0, a non-protocol failure such as a timeout gives ServiceNotAvailable with status 0, and
 * a protocol error reads the response status and maps it. HasStatusCode compares the response
 * status with a given code.
 */
using System.Net;
using Common.Adapter;
using Core.API;

namespace Core.Extensions;

public static class WebExceptionExtensions
{
    public static ApiException ToApiException(this WebException? ex)
    {
        var apiError = ApiErrorState.None;
        var apiExceptionStatusCode = 0;
        if (ex is not null)
        {
            apiError = ApiErrorState.ServiceNotAvailable;
            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                // A protocol error is expected to carry an HTTP response; the cast and
                // null-forgiving operator rely on that. Example: 409 yields status 409 and
                // Conflict.
                var statusCode = ((HttpWebResponse)ex.Response!).StatusCode;
                apiExceptionStatusCode = (int)statusCode;
                apiError = statusCode.ToApiErrorState();
            }
        }

        return new ApiException
        {
            ApiError = apiError,
            HttpStatusCode = apiExceptionStatusCode
        };
    }

    public static ApiException ToApiException(this IWebException? ex)
    {
        var apiError = ApiErrorState.None;
        var apiExceptionStatusCode = 0;
        if (ex is not null)
        {
            apiError = ApiErrorState.ServiceNotAvailable;
            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                var statusCode = ((IHttpWebResponse)ex.Response!).StatusCode;
                apiExceptionStatusCode = (int)statusCode;
                apiError = statusCode.ToApiErrorState();
            }
        }

        return new ApiException
        {
            ApiError = apiError,
            HttpStatusCode = apiExceptionStatusCode
        };
    }

    public static bool HasStatusCode(this WebException? exception, HttpStatusCode statusCode)
    {
        if (exception == null)
        {
            return false;
        }

        // False when the response is missing or not an HttpWebResponse, because the
        // null-conditional result never equals a status code.
        return
            (exception.Response as HttpWebResponse)?.StatusCode == statusCode;
    }
}
