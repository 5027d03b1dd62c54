/*
 * Sets up NLog during construction to write this service's log file, then logs through the logger
 * it configured.
 */
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;
using Updater.Common.Logging;
using Updater.Common.Services;

namespace Updater.Core.MaintenanceService.Logging
{
  /// <summary>
  /// Writes to Logs/maintenanceservice_log.txt under the app's ProgramData folder, at Info level and
  /// above, with the same layout and rolling as the updater's log.
  /// </summary>
  internal sealed class MaintenanceServiceNLogLogger : BaseNLogLogger
  {
    private readonly string _logFileName;

    public MaintenanceServiceNLogLogger(IPathBuilder pathBuilder, IUpdaterSettings updaterSettings)
    {
      // With a ProgramData app path P, the log file is P\Logs\maintenanceservice_log.txt.
      _logFileName = Path.Combine(pathBuilder.ProgramDataAppPath(updaterSettings.AppName), "Logs", "maintenanceservice_log.txt");
      // _logFileName is set first because the overridden InitNlogLogger reads it.
      InitNlogLogger();
    }

    protected override void InitNlogLogger()
    {
      var config = new LoggingConfiguration();
      // Files roll over above 10 MiB (10,485,760 bytes) and five archives are kept. The layout
      // prints every inner exception, and the file is reopened on each write.
      var fileTarget = new FileTarget
      {
        FileName = _logFileName,
        KeepFileOpen = false,
        Layout = "${longdate} | ${level} | Thread: ${threadid} | ${message} | ${exception:format=type,message,data,stacktrace:separator=\n:maxInnerExceptionLevel=" + int.MaxValue + "}",
        ArchiveAboveSize = 1024 * 1024 * 10,
        ArchiveNumbering = ArchiveNumberingMode.Rolling,
        MaxArchiveFiles = 5,
        Header = GetFileHeaderString()
      };
      config.AddTarget("file", fileTarget);
      config.LoggingRules.Add(new LoggingRule("*", LogLevel.Info, fileTarget));
      // This replaces NLog's configuration for the whole process, not only for this logger.
      LogManager.Configuration = config;
      Log = LogManager.GetCurrentClassLogger();
    }

    public override string GetFileHeaderString()
    {
      return string.Empty;
    }
  }
}
