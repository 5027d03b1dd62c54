/*
 * Maps HTTP status codes to ApiErrorState values, treating server errors 500 and 502 alike as the
 * API being unavailable.
 */
using System.Net;
using Core.API;

namespace Core.Extensions;

public static class HttpStatusCodeExtensions
{
    private const System.Net.HttpStatusCode HttpStatusCodeInsufficientStorage =
        System.Net.HttpStatusCode.InsufficientStorage;

    public static ApiErrorState ToApiErrorState(this HttpStatusCode httpStatusCode)
    {
        // Unlisted codes fall to the default. Example: 404 becomes NotFound, while 503 is not
        // listed and becomes ServiceNotAvailable, not ApiNotAvailable.
        return httpStatusCode switch
        {
            HttpStatusCode.Unauthorized           => ApiErrorState.NotAuthorized,
            HttpStatusCode.Forbidden              => ApiErrorState.AccessDenied,
            HttpStatusCode.NotFound               => ApiErrorState.NotFound,
            HttpStatusCode.Conflict               => ApiErrorState.Conflict,
            HttpStatusCode.BadRequest             => ApiErrorState.BadRequest,
            HttpStatusCode.InternalServerError    => ApiErrorState.ApiNotAvailable,
            HttpStatusCode.BadGateway             => ApiErrorState.ApiNotAvailable,
            HttpStatusCodeInsufficientStorage     => ApiErrorState.InsufficientStorage,
            _                                     => ApiErrorState.ServiceNotAvailable
        };
    }
}
