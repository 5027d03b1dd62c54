/*
 * Release channel kinds, plus the marketing message URLs a channel supplies.
 */
namespace Common.Services.ChannelConfiguration
{
    public enum ChannelType
    {
        Production,
        Test,
        Dev
    }

    public interface IChannelConfiguration
    {
        string AcceptedMarketingMessageBaseUrl { get; }
        string MarketingMessageUrl { get; }
    }
}
