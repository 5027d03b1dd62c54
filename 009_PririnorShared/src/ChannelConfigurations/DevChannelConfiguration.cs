/*
 * Marketing message addresses for the dev channel, both passed through ServerSetting.Apply; the
 * config file sits under the base URL's "dev" subfolder.
 */
using Common.Services.ChannelConfiguration;

namespace Pririnor.Shared.ChannelConfigurations
{
  public class DevChannelConfiguration : IChannelConfiguration
  {
    public string AcceptedMarketingMessageBaseUrl => ServerSetting.Apply("https://dev.cloudvendor.example/fenbenix/apps/windows/marketingmessagetest");

    public string MarketingMessageUrl => ServerSetting.Apply("https://dev.cloudvendor.example/fenbenix/apps/windows/marketingmessagetest/dev/config.xml");
  }
}
