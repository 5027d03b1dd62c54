using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    /// <summary>
    /// Backup settings to store; BackupTime is the hour of day, BackupDay a BackupDay value.
    /// </summary>
    public class SaveBackupConfigurationData : IHubMessageData
    {
        public string Name { get; set; }
        public bool RemoveDeletedFilesInBackup { get; set; }
        public bool IsAutomaticBackup { get; set; }
        public bool IsAutomaticBackupEnabled { get; set; }
        public int BackupTime { get; set; }
        public int BackupDay { get; set; }
        public List<string> BackupRootPaths { get; set; }
        public List<string> BackupFilePaths { get; set; }
    }
}
