using Common.Enumerations;

namespace Core.API
{
    public static class ApiErrorStateExtensions
    {
        /// <summary>
        /// Maps API error states onto sync operation errors. NotFound means the source is gone, and
        /// every unlisted state falls back to ServerError.
        /// </summary>
        public static OperationExecutionError ToOperationExecutionError(this ApiErrorState apiErrorState)
        {
            switch (apiErrorState)
            {
                case ApiErrorState.BadRequest:
                    return OperationExecutionError.ApiBadRequestError;

                case ApiErrorState.AccessDenied:
                    return OperationExecutionError.ApiAccessDeniedError;

                case ApiErrorState.NotAuthorized:
                    return OperationExecutionError.ApiNotAuthorizedError;

                case ApiErrorState.NotFound:
                    return OperationExecutionError.SourceNotFoundError;

                case ApiErrorState.Conflict:
                    return OperationExecutionError.ApiConflictError;

                case ApiErrorState.InsufficientStorage:
                    // A server-side storage limit is reported the same way as a full local disk.
                    return OperationExecutionError.NoSpaceLeftOnDeviceError;

                default:
                    return OperationExecutionError.ServerError;
            }
        }
    }
}
