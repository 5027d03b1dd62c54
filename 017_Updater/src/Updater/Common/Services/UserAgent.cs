using Updater.Common.Interfaces;

namespace Updater.Common.Services
{
  public class UserAgent : IUserAgent
  {
    private readonly IUpdaterSettings _settings;
    private readonly IVersionHandler _versionHandler;

    public UserAgent(IUpdaterSettings settings, IVersionHandler versionHandler)
    {
      _settings = settings;
      _versionHandler = versionHandler;
    }

    public string GetUserAgentString()
    {
      // If the client executable is missing, the version shown is "0.0".
      return string.Format("Windows_{0}_{1}", _settings.AppName, _versionHandler.GetCurrentClientVersion());
    }
  }
}
