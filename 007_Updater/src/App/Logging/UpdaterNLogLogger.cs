/*
 * Configures NLog to write Info and higher messages from every logger to a size-rotated file under
 * the application's ProgramData folder. The logger it produces is stored in the base class's Log.
 */
using NLog;
using NLog.Layouts;
using NLog.Targets;
using NLog.Targets.Wrappers;
using NLog.Config;

using Updater.Common.Adapter;
using Updater.Common.Logging;
using Updater.Common.Services;
using System.IO;

namespace Updater.App.Logging
{
    internal sealed class UpdaterNLogLogger : BaseNLogLogger
    {
        public UpdaterNLogLogger(IPathBuilder pathBuilder, IUpdaterSettings updaterSettings)
        {
            LogFileName = Path.Combine(Path.Combine(pathBuilder.ProgramDataAppPath(updaterSettings.AppName), "Logs"), "updater_log.txt");

            InitNlogLogger();
        }
        
        public Layout LogFileName { get; set; }

        protected override void InitNlogLogger()
        {
            LoggingConfiguration config = new LoggingConfiguration();

            FileTarget fileTarget = new FileTarget
            {
                FileName = LogFileName,
                KeepFileOpen = false,
            };

            var asyncTarget = new AsyncTargetWrapper
            {
                WrappedTarget = fileTarget,
                QueueLimit = 5000,
                OverflowAction = AsyncTargetWrapperOverflowAction.Discard
            };

            // A maxInnerExceptionLevel of int.MaxValue writes the whole chain of inner exceptions.
            fileTarget.Layout = "${longdate} | ${level} | Thread: ${threadid} | ${message} | ${exception:format=type,message,data,stacktrace:separator=\n:maxInnerExceptionLevel=" + int.MaxValue + "}";

            LoggingRule loggingRule = new LoggingRule("*", LogLevel.Info, fileTarget);

            // Archives once the file passes 10 MB (1024 * 1024 * 10 = 10,485,760 bytes) and keeps
            // at most five rolled archives.
            fileTarget.ArchiveAboveSize = 1024 * 1024 * 10;
            fileTarget.ArchiveNumbering = ArchiveNumberingMode.Rolling;
            fileTarget.MaxArchiveFiles = 5;
            fileTarget.Header = GetFileHeaderString();

            config.AddTarget("file", asyncTarget);

            config.LoggingRules.Add(loggingRule);

            // Assigning LogManager.Configuration replaces any NLog configuration for the whole
            // process before the logger is fetched.
            LogManager.Configuration = config;

            Log = LogManager.GetCurrentClassLogger();
        }

        public override string GetFileHeaderString()
        {
            return string.Empty;
        }
    }
}
