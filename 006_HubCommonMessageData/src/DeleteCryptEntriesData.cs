/*
 * Entries whose deletion failed; unlike DeleteCryptEntriesResponse, the list starts null.
 */
using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    public class DeleteCryptEntriesData : IHubMessageData
    {
        public List<string> DeletionFailedEntries { get; set; }
    }
}
