using System;

namespace Sync.SyncEngine
{
    /// <summary>
    /// Classifies an exception to error classification classes
    /// </summary>
    public interface ISyncErrorClassification
    {
        /// <summary>
        /// Checks whether an exception is connection error <see cref="CoreInternetService.ValidationResult.HTTP_FAILURE"/> or an <see cref="InternetException"/>
        /// </summary>
        /// <param name="ex">An exception which is used for the classification</param>
        /// <returns>True if the specified exception is an connection error</returns>
        bool IsConnectionError(Exception ex);

        /// <summary>
        /// Checks whether an exception is an authorization error such as 401 or 403 or any AuthorisationException
        /// </summary>
        /// <param name="ex">An exception which is used for the classification</param>
        /// <returns>True if the specified exception is an authorization error</returns>
        bool IsAuthorizationError(Exception ex);

        /// <summary>
        /// Checks if an exception is a response due to a bad request
        /// </summary>
        /// <param name="ex">An exception which is used for the classification</param>
        /// <returns>True if the specified exception is bad request</returns>
        bool IsBadRequestError(Exception ex);


        /// <summary>
        /// Checks if an exception is a response caused by a SQLite Dayabase Full Exception
        /// </summary>
        /// <param name="ex">An exception which is used for the classification</param>
        /// <returns>True if the specified exception is a SQLite database full error</returns>
        bool IsSQLiteFullError(Exception ex);

        /// <summary>
        /// Throw if api is not avaialabe (i.e. maintainance)
        /// </summary>
        /// <param name="ex">The exception thrown</param>
        /// <returns>True if the specified exception indicates that the api is not available</returns>
        bool IsApiNotAvailable(Exception ex);
    }
}
