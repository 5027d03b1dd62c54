/*
 * Maps API error states to the operation error values of the common layer, mostly one to one by
 * name.
 */
using Common.Enumerations;

namespace Core.API
{
    public static class ApiErrorStateExtensions
    {
        public static OperationExecutionError ToOperationExecutionError(this ApiErrorState apiErrorState)
        {
            switch (apiErrorState)
            {
                case ApiErrorState.BadRequest:
                    return OperationExecutionError.BadRequest;

                case ApiErrorState.AccessDenied:
                    return OperationExecutionError.AccessDenied;

                case ApiErrorState.NotAuthorized:
                    return OperationExecutionError.NotAuthorized;

                case ApiErrorState.NotFound:
                    return OperationExecutionError.NotFound;

                case ApiErrorState.Conflict:
                    return OperationExecutionError.Conflict;

                // The storage state maps to InsufficientDiscSpace, the one case whose target name
                // differs from its source.
                case ApiErrorState.InsufficientStorage:
                    return OperationExecutionError.InsufficientDiscSpace;

                // Every state without its own case, including any added later to ApiErrorState, is
                // reported as ServerError.
                default:
                    return OperationExecutionError.ServerError;
            }
        }
    }
}
