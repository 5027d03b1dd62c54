/*
 * Restore errors as ErrorData entries, each a reason name and path.
 */
using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    public class GetRestoreErrorsResponse : IHubMessageData
    {
        public List<ErrorData> Errors { get; set; }
    }
}
