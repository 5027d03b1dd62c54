using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    /// <summary>
    /// One node of the backup or restore folder tree; CheckState holds a BackupTreeCheckState value.
    /// </summary>
    public class BackupTreeNode
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsFolder { get; set; }
        public long Size { get; set; }
        public string CheckState { get; set; }
        public List<BackupTreeNode> Children { get; set; }
    }
}
