/*
 * Whether sync is disabled, plus the session state as text.
 */
namespace Hub.Common.MessageData
{
    public class SyncStatus : IHubMessageData
    {
        public bool IsDisabled { get; set; }
        public string SessionState { get; set; }
    }
}
