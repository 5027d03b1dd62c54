/*
 * Hub message carrying a list of backup tree nodes for the UI.
 */
using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    public class BackupFileTreeData : IHubMessageData
    {
        public List<BackupTreeNode> Nodes { get; set; }
    }
}
