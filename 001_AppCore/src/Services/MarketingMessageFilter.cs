/*
 * Keeps only the marketing messages whose URL begins with the accepted base URL of the current
 * channel.
 */
using App.Core.Models;
using Common.Services.ChannelConfiguration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.Services
{
    public class MarketingMessageFilter : IMarketingMessageFilter
    {
        private readonly IChannelConfigurationFactory _channelConfigFactory;

        public MarketingMessageFilter(IChannelConfigurationFactory channelConfigFactory) => _channelConfigFactory = channelConfigFactory;

        public List<MarketingMessage> Filter(List<MarketingMessage> notifications)
        {
            // The channel configuration is fetched again on every call. A message URL must start
            // with the whole base string or it is dropped, and the original order is kept.
            var config = _channelConfigFactory.GetChannel();
            return notifications.Where(n => n.Url.StartsWith(config.AcceptedMarketingMessageBaseUrl)).ToList();
        }
    }
}
