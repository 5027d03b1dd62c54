/*
 * Exception whose message is built from the enum names, e.g. "Multifolder Add failed. Reason:
 * NoConnectionToApi".
 */
namespace MultifolderFeature.Exceptions;

public class MultifolderOperationFailed : Exception
{
    public MultifolderOperationFailed(MultifolderOperation operation, MultifolderOperationFailReason reason)
        : base($"Multifolder {operation} failed. Reason: {reason}")
    {
    }
}
