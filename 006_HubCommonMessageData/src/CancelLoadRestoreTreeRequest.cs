/*
 * Cancels the restore tree build started with the same CancelTokenUuid.
 */
namespace Hub.Common.MessageData
{
    public class CancelLoadRestoreTreeRequest : IHubMessageData
    {
        public string CancelTokenUuid { get; set; }
    }
}
