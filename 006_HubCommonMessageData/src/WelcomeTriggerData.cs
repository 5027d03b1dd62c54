/*
 * Carries a resync flag and the sync folder state as text.
 */
namespace Hub.Common.MessageData
{
    public class WelcomeTriggerData : IHubMessageData
    {
        public bool IsResync { get; set; }
        public string SyncFolderState { get; set; }
    }
}
