/*
 * Supplies a second brand's updater values, whose app, client, service and updater names contain
 * spaces. An environment variable can redirect its channel base URLs and is read again on every
 * access. Without it, each channel has its own fixed base URL.
 */
using System;
using System.Collections.Generic;
using Updater.Common.Enumerations;

namespace Updater.Common.Services
{
  /// <summary>
  /// Settings for the PRIRINOR brand. Its AppName contains a space, so the shared config folder
  /// path contains one too.
  /// </summary>
  public class PririnorUpdaterSettings : BaseUpdaterSettings
  {
    public override string AppName
    {
      get
      {
        return "PRIRINOR FenbeNix";
      }
    }
    public override string AppFallbackLanguage
    {
      get
      {
        return "en-US";
      }
    }
    public override string ClientExecutableFileName
    {
      get
      {
        return "PRIRINOR FenbeNix.exe";
      }
    }
    /// <summary>
    /// The process names mix dotted and spaced forms, and a new array is returned on each read.
    /// </summary>
    public override string[] ClientProcessNames
    {
      get
      {
        return new[]
        {
          "Pririnor.UI",
          "PRIRINOR FenbeNix",
          "Pririnor UI",
          "Pririnor.Hub"
        };
      }
    }

    public override Dictionary<ChannelType, string> UpdateConfigUrls
    {
      get
      {
        // The setting PRIRINOR_UPDATE_URL (environment) points every channel at a channel served
        // on this machine, e.g. file:///srv/channel/ or http://localhost:8080/.
        string localChannelUrl = Environment.GetEnvironmentVariable("PRIRINOR_UPDATE_URL");
        // An unset or empty variable falls through to the fixed URLs. Any other value replaces all
        // three channels, so the channel file no longer changes where downloads come from. The
        // value is used as given and must end with a separator, because file names are appended to
        // it directly.
        if (!string.IsNullOrEmpty(localChannelUrl))
        {
          return new Dictionary<ChannelType, string>
          {
            { ChannelType.production, localChannelUrl }, { ChannelType.test, localChannelUrl }, { ChannelType.dev, localChannelUrl }
          };
        }

        // The dev channel takes its base from a different host than production and test, matching
        // the dev entry in WhiteListUrls.
        return new Dictionary<ChannelType, string>
        {
          { ChannelType.production, "https://partnerfiles.example/pririnor/windows/update/live/" },
          { ChannelType.test, "https://partnerfiles.example/pririnor/windows/update/test/" },
          { ChannelType.dev, "https://devbuilds.example/fenbenix/apps/windows/pririnor-channels/dev/" }
        };
      }
    }

    /// <summary>
    /// every entry needs a slash at the end of the url e.g. <c>https://ONLY_THE_DOMAIN/</c>
    /// </summary>
    public override Dictionary<ChannelType, string> WhiteListUrls { get; } =
      new Dictionary<ChannelType, string>
      {
        { ChannelType.production, "https://partnerfiles.example/" },
        { ChannelType.test, "https://partnerfiles.example/" },
        { ChannelType.dev, "https://devbuilds.example/" }
      };

    public override string CertificateCn
    {
      get
      {
        return "PRIRINOR SE";
      }
    }

    public override string PipeName
    {
      get { return "updateserviceexecuter"; }
    }

    public override Uri PipeUri
    {
      get
      {
        // The service name contains spaces; the Uri holds them, and EndPoint's AbsoluteUri shows
        // them as %20.
        return new Uri("net.pipe://localhost/" + MaintenanceServiceName);
      }
    }
    public override string UpdaterMutexName
    {
      get { return "PririnorUpdaterMutexName"; }
    }
    public override string MaintenanceServiceName
    {
      get
      {
        return "PRIRINOR FenbeNix MaintenanceService";
      }
    }
    public override string MaintenanceServiceExecutableFileName
    {
      get { return "ZenvaTia.exe"; }
    }
    public override string SetupExecutableFileName
    {
      get { return "pririnor_fenbenix.exe"; }
    }
    public override string UpdaterExecutableFileName
    {
      get { return "PRIRINOR FenbeNix Update.exe"; }
    }
  }
}
