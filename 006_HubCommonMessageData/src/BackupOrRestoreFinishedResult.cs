/*
 * Hub message with separate error flags for a finished backup and restore.
 */
namespace Hub.Common.MessageData
{
    public class BackupOrRestoreFinishedResult : IHubMessageData
    {
        public bool HasBackupErrors { get; set; }
        public bool HasRestoreErrors { get; set; }
    }
}
