/*
 * Answers an initial sync setup request with whether sync may start, a new sync folder path, and
 * two nested result objects for validation errors and a sync folder move. The nested types are
 * plain holders, and required disk space and move state travel as strings rather than numbers or
 * enums.
 */
namespace Hub.Common.MessageData
{
    public class SetUpInitialSyncResponseData : IHubMessageData
    {
        public bool CanStartInitialSync { get; set; }
        public string NewSyncFolderPath { get; set; }
        public ValidationErrorData ValidationErrorData { get; set; }
        public SyncFolderMoveResult SyncFolderMoveResult { get; set; }
    }

    public class SyncFolderMoveResult
    {
        public string OldSyncFolderPath { get; set; }
        public string SyncFolderMoveState { get; set; }
    }

    public class ValidationErrorData
    {
        public string RequiredDiskSpace { get; set; }
        public string ValidationResultId { get; set; }
    }
}
