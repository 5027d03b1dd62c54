/*
 * Operation outcomes: success, failure, cancel, a skipped local delete, synced metadata.
 */
namespace Common.Enumerations
{
    public enum OperationExecutionResult
    {
        Undefined, // default
        Succeeded,
        Failed,
        Cancelled,
        SkipDeleteMemberLocally,
        SyncedMetadata,
    }
}
