/*
 * Accepts a URL only when it starts with the whitelist prefix configured for the current channel
 * type.
 */
using System;

using Updater.Common.Services;
using Updater.Common.Services.ChannelConfigHandler;
using Updater.Common.Enumerations;

namespace Updater.App.Services
{
    public class WhitelistUrlValidator : IWhitelistUrlValidator
    {
        private readonly IChannelConfigHandler _configHandler;
        private readonly IUpdaterSettings _settings;

        public WhitelistUrlValidator(IChannelConfigHandler configHandler, IUpdaterSettings settings)
        {
            _configHandler = configHandler;
            _settings = settings;
        }

        public bool CheckUrl(string url)
        {
            ChannelType channelType = _configHandler.GetChannelType();
            // String.StartsWith(string) compares using the current culture, and a null url throws
            // NullReferenceException.
            return url.StartsWith(_settings.WhiteListUrls[channelType]);
        }
    }
}
