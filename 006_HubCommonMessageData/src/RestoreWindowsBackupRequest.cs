using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    /// <summary>
    /// Restores the picked nodes of a Windows backup into RestorePath.
    /// </summary>
    public class RestoreWindowsBackupRequest : IHubMessageData
    {
        public BackupData Backup { get; set; }
        public string RestorePath { get; set; }
        public List<BackupTreeNode> Nodes { get; set; }
    }
}
