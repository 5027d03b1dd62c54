/*
 * The user's two consent choices: usage statistics and marketing messages.
 */
namespace Hub.Common.MessageData
{
    public class ConsentData : IHubMessageData
    {
        public bool SendUserStatistics { get; set; }
        public bool SendMarketingMessages { get; set; }
    }
}
