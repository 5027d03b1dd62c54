/*
 * Requests initial sync setup with a sync folder path, an active flag and a node tree, and marks
 * whether the request is a resync.
 */
using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    public class SetUpInitialSyncRequestData : IHubMessageData
    {
        public string SyncFolderPath { get; set; }

        public bool IsActive { get; set; }

        public List<TreeViewNode> Nodes { get; set; }

        public bool IsResync { get; set; }
    }
}
