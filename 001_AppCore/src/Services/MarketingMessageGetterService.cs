/*
 * Downloads the raw marketing message document. GetConfigFromServer builds an unauthenticated GET
 * request to the channel's MarketingMessageUrl and reads the whole response body as text. Any
 * exception, from building the URI to reading the stream, is logged and turned into an empty
 * string, which the parser treats as no messages.
 */
using System.Threading.Tasks;
using System.Net;
using Common.Logging;
using Common.Services.ChannelConfiguration;
using System;
using System.IO;
using Core.API;


namespace App.Core.Services
{
    public class MarketingMessageGetterService : IMarketingMessageGetterService
    {
        private readonly ILogger _logger;
        private readonly IChannelConfigurationFactory _channelConfigurationFactory;

        public MarketingMessageGetterService(ILogger logger, IChannelConfigurationFactory channelConfigurationFactory)
        {
            _logger = logger;
            _channelConfigurationFactory = channelConfigurationFactory;
        }

        public async Task<string> GetConfigFromServer()
        {
            try
            {
                return await GetDataFromServer(ApiRequestHelper.CreateUnauthorizedRequest(new Uri(_channelConfigurationFactory.GetChannel().MarketingMessageUrl), HttpMethod.Get));
            }
            catch (Exception e)
            {
                _logger.Error("Can't get news: {0}", e.Message);
            }
            return "";
        }

        private static async Task<string> GetDataFromServer(WebRequest request)
        {
            // A response that has no stream also yields an empty string.
            using (var stream = (await request.GetResponseAsync()).GetResponseStream())
            {
                if (stream == null)
                {
                    return "";
                }
                using (var sr = new StreamReader(stream))
                {
                    return sr.ReadToEnd();
                }
            }
        }
    }
}
