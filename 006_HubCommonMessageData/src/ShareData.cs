/*
 * Carries the path of an item to share.
 */
namespace Hub.Common.MessageData
{
    public class ShareData : IHubMessageData
    {
        public string Path { get; set; }
    }
}
