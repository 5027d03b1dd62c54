using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    /// <summary>
    /// Asks for the children of one folder of the backup tree; the same object goes back with Nodes set.
    /// </summary>
    public class BackupFileTreePathData : IHubMessageData
    {
        public string Path { get; set; }
        public string CheckState { get; set; }
        public List<BackupTreeNode> Nodes { get; set; }
    }
}
