/*
 * Marketing message addresses for the test channel, which shares its base URL with dev; only the
 * "test" subfolder of the config path differs.
 */
using Common.Services.ChannelConfiguration;

namespace Pririnor.Shared.ChannelConfigurations
{
  public class TestChannelConfiguration : IChannelConfiguration
  {
    public string AcceptedMarketingMessageBaseUrl => ServerSetting.Apply("https://dev.cloudvendor.example/fenbenix/apps/windows/marketingmessagetest");

    public string MarketingMessageUrl => ServerSetting.Apply("https://dev.cloudvendor.example/fenbenix/apps/windows/marketingmessagetest/test/config.xml");
  }
}
