using Hub.Common.MessageData;

namespace Hub.Common.MessageData.MessageBox
{
    /// <summary>
    /// Opens the error dialog; Reason holds a DialogReason name.
    /// </summary>
    public class ShowCrashWindowTrigger : IHubMessageData
    {
        public string Reason { get; set; }
        public string[] Info { get; set; }
    }
}
