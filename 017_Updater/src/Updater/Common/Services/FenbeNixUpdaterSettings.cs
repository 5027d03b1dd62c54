/*
 * Supplies one brand's fixed updater values: the names of the app, executables, processes,
 * service, mutex and pipe, plus base URLs per release channel and allowed URL prefixes. Most
 * getters return a literal, or build a new object on each read.
 */
using System;
using System.Collections.Generic;
using Updater.Common.Enumerations;

namespace Updater.Common.Services
{
  /// <summary>
  /// Settings for the FenbeNix brand.
  /// </summary>
  public class FenbeNixUpdaterSettings : BaseUpdaterSettings
  {
    public override string AppName
    {
      get { return "FenbeNix"; }
    }
    public override string AppFallbackLanguage
    {
      get { return "en-US"; }
    }
    public override string ClientExecutableFileName
    {
      get { return "FenbeNix.App.exe"; }
    }

    public override string[] ClientProcessNames
    {
      get
      {
        // A new array is built on each read, so changes a caller makes to it are not kept.
        return new[]
        {
          "FenbeNix.UI",
          "FenbeNix UI",
          "FenbeNix.App",
          "FenbeNix.Hub"
        };
      }
    }

    public override Dictionary<ChannelType, string> UpdateConfigUrls
    {
      get
      {
        // Each base URL ends with a slash because file names are appended to it directly. A new
        // dictionary is built on each read.
        return
          new Dictionary<ChannelType, string>
          {
            {ChannelType.production, "https://downloads.example/windows/update/live/"},
            {ChannelType.test, "https://devbuilds.example/fenbenix/apps/windows/fenbenix-channels/test/"},
            {ChannelType.dev, "https://devbuilds.example/fenbenix/apps/windows/fenbenix-channels/dev/"}
          };
      }
    }

    public override string CertificateCn
    {
      get
      {
        return "ALMELIA AG";
      }
    }

    public override string PipeName
    {
      get
      {
        return "updateserviceexecuter";
      }
    }

    public override Uri PipeUri
    {
      get
      {
        // Built from MaintenanceServiceName, so renaming the service also changes the pipe address
        // and the EndPoint built from it.
        return new Uri("net.pipe://localhost/" + MaintenanceServiceName);
      }
    }

    public override string UpdaterMutexName
    {
      get
      {
        return "FenbeNixUpdaterMutexName";
      }
    }

    public override string MaintenanceServiceName
    {
      get
      {
        return "FenbeNixMaintenanceService";
      }
    }

    public override string MaintenanceServiceExecutableFileName
    {
      get
      {
        return "FenbeNixUpdateService.exe";
      }
    }

    public override string SetupExecutableFileName
    {
      get { return "FenbeNixSetup.exe"; }
    }

    public override string UpdaterExecutableFileName
    {
      get { return "FenbeNixUpdate.exe"; }
    }

    /// <summary>
    /// Unlike UpdateConfigUrls, this dictionary is created once per instance, and every read
    /// returns the same object; test and dev share one prefix.
    /// </summary>
    public override Dictionary<ChannelType, string> WhiteListUrls { get; } =
      new Dictionary<ChannelType, string>
      {
        {ChannelType.production, "https://downloads.example/"},
        {ChannelType.test, "https://devbuilds.example/"},
        {ChannelType.dev, "https://devbuilds.example/"}
      };
  }
}
