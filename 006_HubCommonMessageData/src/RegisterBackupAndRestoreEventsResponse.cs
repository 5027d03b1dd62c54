namespace Hub.Common.MessageData
{
    /// <summary>
    /// Tells a newly registered UI which of backup and restore is already running.
    /// </summary>
    public class RegisterBackupAndRestoreEventsResponse : IHubMessageData
    {
        public BackupAndRestoreState Backup { get; set; }
        public BackupAndRestoreState Restore { get; set; }

        public class BackupAndRestoreState
        {
            public bool Active { get; set; }
            public string BackupName { get; set; }
        }
    }
}
