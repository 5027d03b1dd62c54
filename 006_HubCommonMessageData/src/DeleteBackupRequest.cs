/*
 * Asks to delete the backup described by the given BackupData.
 */
namespace Hub.Common.MessageData
{
    public class DeleteBackupRequest : IHubMessageData
    {
        public BackupData Backup { get; set; }
    }
}
