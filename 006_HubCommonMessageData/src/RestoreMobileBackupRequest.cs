namespace Hub.Common.MessageData
{
    /// <summary>
    /// Restores the picked media kinds of a mobile backup into RestorePath.
    /// </summary>
    public class RestoreMobileBackupRequest : IHubMessageData
    {
        public BackupData Backup { get; set; }
        public string RestorePath { get; set; }
        public bool DoImageRestore { get; set; }
        public bool DoVideosRestore { get; set; }
        public bool DoAudiosRestore { get; set; }
        public bool DoContactsRestore { get; set; }
        public bool DoCalendarsRestore { get; set; }
    }
}
