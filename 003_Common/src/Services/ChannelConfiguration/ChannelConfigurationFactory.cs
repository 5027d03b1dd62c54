/*
 * Chooses the release channel configuration. It looks for channel.txt in the app's folder under
 * common application data. If the file exists, its text is parsed into a ChannelType, and the
 * configuration registered under that key is returned from an Autofac IIndex. A missing,
 * unreadable or unparseable file leaves the channel at Production.
 */
using System.Globalization;
using System;
using System.IO;
using Autofac.Features.Indexed;
using Common.Adapter;
using Common.Services.AppService;

namespace Common.Services.ChannelConfiguration
{
    public class ChannelConfigurationFactory : IChannelConfigurationFactory
    {
        private readonly IAppService _appService;
        private readonly IFile _fileAdapter;
        private readonly IIndex<ChannelType, IChannelConfiguration> _configs;
        private readonly IEnvironment _environment;
        
        public ChannelConfigurationFactory(IAppService appService, IFile fileAdapter, IIndex<ChannelType, IChannelConfiguration> configs, IEnvironment environment)
        {
            _appService = appService;
            _fileAdapter = fileAdapter;
            _configs = configs;
            _environment = environment;
        }

        public IChannelConfiguration GetChannel()
        {
            var channelType = ChannelType.Production;
            var configPath = GetChannelConfigPath();
            
            if (_fileAdapter.Exists(configPath))
            {
                channelType = ReadChannelType(configPath);
            }

            // The IIndex indexer throws if no configuration is registered for the chosen key.
            return _configs[channelType];
        }

        private string GetChannelConfigPath()
        {
            return Path.Combine(_environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _appService.AppName, "channel.txt");
        }

        private ChannelType ReadChannelType(string configPath)
        {
            try
            {
                var channelInfo = _fileAdapter.ReadAllText(configPath).Trim();

                // The text is lowercased, then title-cased in the current culture, so any casing
                // matches; for example, " pRODUCTION\n" trims to "pRODUCTION" and becomes
                // "Production".
                if (System.Enum.TryParse(CultureInfo.CurrentCulture.TextInfo.ToTitleCase(channelInfo.ToLower()), out ChannelType channel))
                {
                    return channel;
                }
            }
            catch
            {
                // In case the file can't be read, we use the default channel
            }

            return ChannelType.Production;
        }
    }
}
