/*
 * Classifies web failures. Predicates test a WebException for HTTP status 400, 401, 403, 404, 409,
 * 500, 502 or 507, for a lost connection, and for a trust failure. Extractors pull the
 * WebException out of any exception, and read the status code and an OperationExecutionError from
 * it.
 */
using System;
using System.Net;
using Common.Enumerations;
using Core.Properties;

namespace Core.Services
{
    public interface IWebExceptionAnalyzer
    {
        bool IsNotFound404(WebException ex);
        /// <summary>
        /// This is the only check that accepts an AggregateException, the wrapper in which
        /// task-based calls surface their failures.
        /// </summary>
        bool IsNotFound404(AggregateException ex);
        bool IsConflict409(WebException ex);
        bool IsInternetConnectionLost(WebException ex);
        bool IsInsufficientStorage507(WebException ex);
        bool IsUnauthorized401(WebException ex);
        bool IsBadRequest400(WebException ex);
        bool HasTrustFailureStatus(WebException ex);
        /// <summary>
        /// Annotated as possibly null, so callers must check the result before using it.
        /// </summary>
        [CanBeNull]
        WebException ExtractWebException(Exception ex);
        /// <summary>
        /// Returns HttpStatusCode?, so callers must handle the case where no value comes back.
        /// </summary>
        HttpStatusCode? ExtractHttpStatusCode(WebException ex);
        OperationExecutionError ExtractOperationExecutionError(WebException ex);
        bool IsForbidden403(WebException we);
        bool IsBadGateway502(WebException ex);
        bool IsInternalServerError500(WebException ex);
    }
}
