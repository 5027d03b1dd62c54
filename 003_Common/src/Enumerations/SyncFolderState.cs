/*
 * State of a sync folder; Valid is 0, so an unset field reads as Valid.
 */
namespace Common.Enumerations
{
    public enum SyncFolderState
    {
        Valid,
        InvalidPath,
        NotFound,
        OutstandingMove,
        NotWritable,
        Undefined,
        DeletionDbToLocal,
        ResyncOriginalNotReadable,
        DatabaseCommunicationFailure
    }
}
