/*
 * Backup errors as ErrorData entries, each a reason name and path.
 */
using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    public class GetBackupErrorsResponse : IHubMessageData
    {
        public List<ErrorData> Errors { get; set; }
    }
}
