/*
 * Three flags telling which error kinds exist: backup, restore, insufficient space.
 */
namespace Hub.Common.MessageData
{
    public class GetErrorInfoResponse : IHubMessageData
    {
        public bool HasBackupErrors { get; set; }
        public bool HasRestoreErrors { get; set; }
        public bool HasInsufficientSpaceError { get; set; }
    }
}
