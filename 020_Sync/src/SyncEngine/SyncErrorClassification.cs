/*
 * Sorts exceptions from sync work into categories. Most checks convert the exception with
 * ConvertToApiException and compare its ApiError with one state. An exception that cannot be
 * converted becomes ApiErrorState.None, so every check returns false for it. IsSQLiteFullError
 * first accepts the message "Full" and then rejects blacklisted messages before it falls back to
 * the API check.
 */
using System;
using System.Linq;
using Core.API;
using Core.Extensions;

namespace Sync.SyncEngine
{
    public class SyncErrorClassification : ISyncErrorClassification
    {
        /// <summary>
        /// Entries are lowercase and must match a lowercased message exactly.
        /// </summary>
        private readonly string[] _sqLiteFullBlacklist = { "busy", "constraint" };

        public bool IsConnectionError(Exception ex)
        {
            return ConvertToApiException(ex).ApiError == ApiErrorState.ServiceNotAvailable;
        }

        public bool IsAuthorizationError(Exception ex)
        {
            return ConvertToApiException(ex).ApiError == ApiErrorState.NotAuthorized;
        }

        public bool IsBadRequestError(Exception ex)
        {
            return ConvertToApiException(ex).ApiError == ApiErrorState.BadRequest;
        }

        public bool IsSQLiteFullError(Exception ex)
        {
            // This is an exact, case-sensitive comparison, so "full" or "Disk Full" do not match
            // here.
            if (ex.Message == "Full")
            {
                return true;
            }

            // Example: an exception with message "Busy" becomes "busy", is found in the blacklist
            // and returns false, even if its inner ApiException reports LowSpaceOnDevice.
            if (SqLiteBlacklistContains(ex) ||
                ex.InnerException != null && SqLiteBlacklistContains(ex.InnerException))
            {
                return false;
            }

            return ConvertToApiException(ex).ApiError == ApiErrorState.LowSpaceOnDevice;
        }

        public bool IsApiNotAvailable(Exception ex)
        {
            return ConvertToApiException(ex).ApiError == ApiErrorState.ApiNotAvailable;
        }

        /// <summary>
        /// Checks only the exception and its direct inner exception; deeper wrapping falls through
        /// to None, so none of the Is* checks succeed.
        /// </summary>
        private static ApiException ConvertToApiException(Exception ex)
        {
            // A direct ApiException wins over an inner one, and ApiExceptions win over
            // WebExceptions at either level.
            if (ex is ApiException apiException)
            {
                return apiException;
            }

            if (ex.InnerException is ApiException innerApiException)
            {
                return innerApiException;
            }

            if (ex is System.Net.WebException webException)
            {
                return webException.ToApiException();
            }

            if (ex.InnerException is System.Net.WebException innerWebException)
            {
                return innerWebException.ToApiException();
            }

            return new ApiException
            {
                ApiError = ApiErrorState.None,
                HttpStatusCode = 0
            };
        }

        private bool SqLiteBlacklistContains(Exception ex)
        {
            // A whole-message match only: "database is busy" is not found in the list.
            return _sqLiteFullBlacklist.Contains(ex.Message.ToLower());
        }
    }
}
