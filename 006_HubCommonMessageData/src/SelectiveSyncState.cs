/*
 * Reports whether selective sync is active, together with its tree nodes.
 */
using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    public class SelectiveSyncState : IHubMessageData
    {
        public bool IsActive { get; set; }

        public List<TreeViewNode> Nodes { get; set; }
    }
}
