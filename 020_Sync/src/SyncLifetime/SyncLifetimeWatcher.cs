/*
 * Writes start, heartbeat and end lines for the sync process to the log, each with the process id.
 * LogProcessInitialized must run first, since it sets StartTime, from which the other two compute
 * uptime in local time.
 */
using System;
using System.Diagnostics;
using Common.Logging;

namespace Sync.SyncLifetime
{
    public class SyncLifetimeWatcher : ISyncLifetimeWatcher
    {
        private readonly ILogger _logger;

        public SyncLifetimeWatcher(ILogger logger) => _logger = logger;

        private static int ProcessId => Process.GetCurrentProcess().Id;

        private DateTime StartTime { get; set; }

        /// <summary>
        /// Only hours and minutes of the span are printed, so an uptime of 26 h 30 min shows as
        /// "02:30".
        /// </summary>
        private string UpTime => $"{DateTime.Now.Subtract(StartTime):hh\\:mm}";

        public void LogProcessInitialized()
        {
            StartTime = DateTime.Now;
            _logger.Info($"Sync Process Start. Id: {ProcessId}, StartTime: {StartTime}");
        }

        public void LogProcessHeartBeat() => _logger.Info($"Sync Process Heartbeat. Id: {ProcessId}, UpTime: {UpTime}");

        public void LogProcessEnded() => _logger.Info($"Sync Process End. Id: {ProcessId}, UpTime: {UpTime}, EndTime: {DateTime.Now}");
    }
}
