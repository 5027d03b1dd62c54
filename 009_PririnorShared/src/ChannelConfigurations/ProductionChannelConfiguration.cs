/*
 * Marketing message addresses for the production channel, both passed through ServerSetting.Apply;
 * the config file sits under the base's "00016" folder.
 */
using Common.Services.ChannelConfiguration;

namespace Pririnor.Shared.ChannelConfigurations
{
  public class ProductionChannelConfiguration : IChannelConfiguration
  {
    public string AcceptedMarketingMessageBaseUrl => ServerSetting.Apply("https://wl.drivehost.example/pririnor/windows");

    public string MarketingMessageUrl => ServerSetting.Apply("https://wl.drivehost.example/pririnor/windows/00016/config.xml");
  }
}
