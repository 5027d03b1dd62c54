/*
 * Classifies WebExceptions for callers, either by HTTP status code or by transport-level status.
 * Most status checks read the code from an HttpWebResponse. When the response is missing or is not
 * HTTP, the code is null and those checks return false. A few checks use the HasStatusCode
 * extension instead, and ExtractOperationExecutionError maps the exception through the API error
 * conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Common.Enumerations;
using Core.Extensions;
using Core.API;

namespace Core.Services
{
    public class WebExceptionAnalyzer : IWebExceptionAnalyzer
    {
        /// <summary>
        /// Transport statuses treated as a lost connection when a response object is present.
        /// </summary>
        private static readonly IList<WebExceptionStatus> NoInternetConnectionWebExceptionStatusList = new[]
        {
            WebExceptionStatus.ConnectFailure,
            WebExceptionStatus.KeepAliveFailure,
            WebExceptionStatus.ReceiveFailure,
            WebExceptionStatus.SendFailure,
            WebExceptionStatus.Timeout,
            WebExceptionStatus.NameResolutionFailure
        };

        public bool IsNotFound404(WebException ex)
        {
            var httpStatus = ExtractHttpStatusCode(ex);
            return httpStatus == HttpStatusCode.NotFound;
        }

        /// <summary>
        /// True if any direct inner WebException carries a 404. Inner exceptions of other types are
        /// ignored, and nested AggregateExceptions are not flattened.
        /// </summary>
        public bool IsNotFound404(AggregateException aggregateException)
        {
            return aggregateException.InnerExceptions
                .OfType<WebException>()
                .Select(ExtractHttpStatusCode)
                .Contains(HttpStatusCode.NotFound);
        }
        
        public bool IsConflict409(WebException ex)
        {
            var httpStatus = ExtractHttpStatusCode(ex);
            return httpStatus == HttpStatusCode.Conflict;
        }

        /// <summary>
        /// An exception with no response at all always counts as a lost connection, whatever its
        /// Status is; the status list is consulted only when a response exists.
        /// </summary>
        public bool IsInternetConnectionLost(WebException ex)
        {
            if (ex.Response == null)
            {
                return true;
            }

            return NoInternetConnectionWebExceptionStatusList.Contains(ex.Status);
        }

        public bool IsInsufficientStorage507(WebException ex)
        {
            return ex.HasStatusCode(HttpStatusCode.InsufficientStorage);
        }

        public bool IsUnauthorized401(WebException ex)
        {
            return ex.HasStatusCode(HttpStatusCode.Unauthorized);
        }
        
        public bool IsBadRequest400(WebException ex)
        {
            return ex.HasStatusCode(HttpStatusCode.BadRequest);
        }

        /// <summary>
        /// A null exception simply yields false.
        /// </summary>
        public bool HasTrustFailureStatus(WebException ex) => 
            ex?.Status == WebExceptionStatus.TrustFailure;
        
        /// <summary>
        /// Looks only one level deep: the exception itself, or its direct InnerException.
        /// </summary>
        public WebException ExtractWebException(Exception ex)
        {
            return ex switch
            {
                null => null,
                WebException webException => webException,
                _ => ex.InnerException as WebException,
            };
        }

        public HttpStatusCode? ExtractHttpStatusCode(WebException ex) => 
            (ex.Response as HttpWebResponse)?.StatusCode;
        
        public OperationExecutionError ExtractOperationExecutionError(WebException ex) =>
            ex.ToApiException().ApiError.ToOperationExecutionError();

        public bool IsForbidden403(WebException ex)
        {
            var httpStatus = ExtractHttpStatusCode(ex);
            return httpStatus == HttpStatusCode.Forbidden;
        }
        
        public bool IsBadGateway502(WebException ex)
        {
            var httpStatus = ExtractHttpStatusCode(ex);
            return httpStatus == HttpStatusCode.BadGateway;
        }
        
        public bool IsInternalServerError500(WebException ex)
        {
            var httpStatus = ExtractHttpStatusCode(ex);
            return httpStatus == HttpStatusCode.InternalServerError;
        }
    }
}
