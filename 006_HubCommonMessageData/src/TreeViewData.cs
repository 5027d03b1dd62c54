/*
 * The root nodes of the folder tree the UI shows.
 */
using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    public class TreeViewData : IHubMessageData
    {
        public List<TreeViewNode> Nodes { get; set; }
    }
}
