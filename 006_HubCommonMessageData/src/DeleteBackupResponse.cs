namespace Hub.Common.MessageData
{
    /// <summary>
    /// Sent when deleting a backup has finished.
    /// </summary>
    public class DeleteBackupResponse : IHubMessageData
    {

    }
}
