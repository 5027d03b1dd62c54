/*
 * Enumerates the error states an API call can be sorted into; None comes first, so it is the
 * default value.
 */
namespace Core.API
{
    public enum ApiErrorState
    {
        None,
        NotAuthorized,
        Conflict,
        ServiceNotAvailable,
        AccessDenied,
        NotFound,
        BadRequest,
        BulkDbUpdateFailed,
        InsufficientStorage,
        ApiNotAvailable,
        SecondFactorRequired,
        LowSpaceOnDevice
    }
}
