/*
 * Decides the release channel from a text file at the configured path. It falls back to production
 * when the file is missing, cannot be read, or holds no defined channel name. Every call reads the
 * file again and logs which case applied.
 */
using System;
using Updater.Common.Adapter;
using Updater.Common.Enumerations;
using Updater.Common.Logging;

namespace Updater.Common.Services.ChannelConfigHandler
{
  public class ChannelConfigHandler : IChannelConfigHandler
  {
    private readonly IFile _file;

    private readonly ILogger _logger;
    private readonly IUpdaterSettings _settings;

    public ChannelConfigHandler(IUpdaterSettings settings, IFile file, ILogger logger)
    {
      _settings = settings;
      _file = file;
      _logger = logger;
    }

    public ChannelType GetChannelType()
    {
      // No channel config exists => production channel
      if (!_file.Exists(_settings.ChannelConfigPath))
      {
        _logger.Info($"{nameof(ChannelConfigHandler)}" + " " + $"{nameof(GetChannelType)}" + ": No channel config file found => channelType production.");
        return ChannelType.production;
      }

      // Read channel config
      string channel;
      try {
        // ReadAllText takes the whole file. The parse below is case-sensitive and also accepts
        // numeric text; IsDefined then rejects numbers that match no member. So "Dev", an
        // undefined number such as "7", or extra words all end as production.
        channel = _file.ReadAllText(_settings.ChannelConfigPath);
      }
      catch (Exception ex)
      {
        // A read failure, such as a locked file or missing permission, is logged as a warning and
        // does not propagate.
        _logger.Warn($"{nameof(ChannelConfigHandler)}" + " " + $"{nameof(GetChannelType)}" + $": Exception during channel config read => channelType production. Exception: {ex}");
        return ChannelType.production;
      }

      // No valid channel in channel config
      if (!Enum.TryParse(channel, out ChannelType channelType) ||
          !Enum.IsDefined(typeof(ChannelType), channelType))
      {
        _logger.Info($"{nameof(ChannelConfigHandler)}" + " " + $"{nameof(GetChannelType)}" + ": Channel name invalid => channelType production.");
        return ChannelType.production;
      }

      _logger.Info($"{nameof(ChannelConfigHandler)}" + " " + $"{nameof(GetChannelType)}" + $": Channel config found => channelType {channelType}.");
      return channelType;
    }
  }
}
