/*
 * Reasons a multifolder add or remove can fail, named in MultifolderOperationFailed messages.
 */
namespace MultifolderFeature.Exceptions;

public enum MultifolderOperationFailReason
{
    NoAppToSyncConnection,
    SyncCanNotBeDisabled,
    NoConnectionToApi
}
