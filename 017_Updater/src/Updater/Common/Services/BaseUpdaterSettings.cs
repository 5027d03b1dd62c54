using System;
using System.IO;

namespace Updater.Common.Services
{
  /// <summary>
  /// Declares each brand's updater settings as abstract members and derives shared values from
  /// them. These are the pipe endpoint and the config file paths under the machine-wide application
  /// data folder named after AppName. File names that are the same for every brand are fixed here.
  /// </summary>
  public abstract class BaseUpdaterSettings : IUpdaterSettings
  {
    public abstract string AppName { get; }

    public abstract string AppFallbackLanguage { get; }

    public abstract string ClientExecutableFileName { get; }

    public abstract string[] ClientProcessNames { get; }

    public abstract System.Collections.Generic.Dictionary<Enumerations.ChannelType, string> UpdateConfigUrls { get; }

    /// <summary>
    /// every entry needs a slash at the end of the url e.g. <c>https://ONLY_THE_DOMAIN/</c>
    /// </summary>
    public abstract System.Collections.Generic.Dictionary<Enumerations.ChannelType, string> WhiteListUrls { get; }

    public abstract string CertificateCn { get; }

    public abstract string PipeName { get; }

    public abstract Uri PipeUri { get; }

    public string EndPoint
    {
      get
      {
        return PipeUri.AbsoluteUri + "/" + PipeName;
      }
    }

    public abstract string UpdaterMutexName { get; }

    public abstract string MaintenanceServiceName { get; }

    public abstract string MaintenanceServiceExecutableFileName { get; }

    private string GlobalConfigPath
    {
      get
      {
        // Reads the folder through System.Environment directly, not through an injected
        // environment, and uses the subclass's AppName on every read.
        return Path.Combine(
          Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
          AppName);
      }
    }

    public string PostUpdateConfigPath
    {
      get
      {
        return Path.Combine(GlobalConfigPath, "postupdateconfig.json");
      }
    }

    public string ChannelConfigPath
    {
      get
      {
        return Path.Combine(GlobalConfigPath, "channel.txt");
      }
    }

    public string PreNotificationFileName
    {
      get {
        // These are bare names with no folder; ChannelUrlSelector appends them to a channel base
        // URL.
        return "prenotification.html";
      }
    }

    public abstract string SetupExecutableFileName { get; }

    public abstract string UpdaterExecutableFileName { get; }

    public string UpdateConfigFilename
    {
      get
      {
        return "updateConfig.xml";
      }
    }
  }
}
