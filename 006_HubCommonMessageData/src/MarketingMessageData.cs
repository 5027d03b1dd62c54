/*
 * Describes a marketing message by its URL and an integer width and height.
 */
namespace Hub.Common.MessageData
{
    public class MarketingMessageData : IHubMessageData
    {
        public string Url { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
