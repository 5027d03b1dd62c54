/*
 * Result of deleting the crypt key: a success flag plus errors and failed entries, both starting
 * empty.
 */
using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    public class DeleteKeyResponse : IHubMessageData
    {
        public bool KeyDeletedSuccessful { get; set; }
        public List<string> Errors { get; set; } = new List<string>();
        public List<string> DeletionFailedEntries { get; set; } = new List<string>();
    }
}
