/*
 * Builds download URLs by appending a file name to the base URL of the current channel. Each
 * public method takes one file name from the settings. Every call asks the channel handler again,
 * so a change to the channel file takes effect on the next call.
 */
using Updater.Common.Enumerations;
using Updater.Common.Services.ChannelConfigHandler;

namespace Updater.Common.Services.ChannelUriSelector
{
  public class ChannelUrlSelector : IChannelUrlSelector
  {
    private readonly IChannelConfigHandler _channelConfigHandler;
    private readonly IUpdaterSettings _settings;

    public ChannelUrlSelector(
      IChannelConfigHandler channelConfigHandler,
      IUpdaterSettings settings)
    {
      _channelConfigHandler = channelConfigHandler;
      _settings = settings;
    }

    public string GetUpdateConfigUrlForCurrentChannel()
    {
      return GetUriForChannel(_settings.UpdateConfigFilename);
    }

    public string GetSetupUrlForCurrentChannel()
    {
      return GetUriForChannel(_settings.SetupExecutableFileName);
    }

    public string GetUpdaterUrlForCurrentChannel()
    {
      return GetUriForChannel(_settings.UpdaterExecutableFileName);
    }

    public string GetMaintenanceServiceUrlForCurrentChannel()
    {
      return GetUriForChannel(_settings.MaintenanceServiceExecutableFileName);
    }

    public string GetPreNotificationUrlForCurrentChannel()
    {
      return GetUriForChannel(_settings.PreNotificationFileName);
    }

    private string GetUriForChannel(string fileName)
    {
      var channelType = _channelConfigHandler.GetChannelType();
      // This is plain concatenation, so each base URL must end with a slash; a base ending in
      // /dev/ plus updateConfig.xml gives .../dev/updateConfig.xml. A channel missing from the
      // dictionary throws KeyNotFoundException.
      return _settings.UpdateConfigUrls[channelType]
             + fileName;
    }
  }
}
