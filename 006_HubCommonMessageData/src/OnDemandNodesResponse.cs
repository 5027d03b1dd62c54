/*
 * Holds a list of tree view nodes returned as hub message data.
 */
using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    public class OnDemandNodesResponse : IHubMessageData
    {
        public List<TreeViewNode> Nodes { get; set; }
    }
}
