namespace Hub.Common.MessageData
{
    /// <summary>
    /// Asks for the file tree of a backup; the id lets a later request cancel the build.
    /// </summary>
    public class LoadRestoreTreeRequest : IHubMessageData
    {
        public BackupData Backup { get; set; }
        public string CancelTokenUuid { get; set; }
    }
}
