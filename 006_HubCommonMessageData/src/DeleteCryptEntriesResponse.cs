/*
 * Result of deleting crypt entries: general errors and failed entries, both lists starting empty.
 */
using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    public class DeleteCryptEntriesResponse : IHubMessageData
    {
        public List<string> Errors { get; set; } = new List<string>();
        public List<string> DeletionFailedEntries { get; set; } = new List<string>();
    }
}
