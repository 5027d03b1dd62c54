using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    /// <summary>
    /// The sync errors the UI lists; ErrorId holds an OperationExecutionError name.
    /// </summary>
    public class GetSyncErrorsResponse : IHubMessageData
    {
        public List<SyncError> Errors { get; set; }

        public class SyncError
        {
            public string ErrorId { get; set; }
            public string DescriptionArg { get; set; }
            public string FilePath { get; set; }
            public string FileName { get; set; }
        }
    }
}
