/*
 * Declares read-only settings shared across the updater: the app name and fallback language,
 * executable, process and service names, per-channel URL maps, the certificate common name, pipe,
 * URI and endpoint details, the mutex name, and config and notification file names.
 */
using System;
using System.Collections.Generic;
using Updater.Common.Enumerations;

namespace Updater.Common.Services
{
  public interface IUpdaterSettings
  {
    string AppName { get; }
    string AppFallbackLanguage { get; }
    string ClientExecutableFileName { get; }
    string[] ClientProcessNames { get; }
    string ChannelConfigPath { get; }
    /// <summary>
    /// Keyed by channel, so a channel with no entry has no URL in this map.
    /// </summary>
    Dictionary<ChannelType, string> UpdateConfigUrls { get; }
    Dictionary<ChannelType, string> WhiteListUrls { get; }
    string UpdateConfigFilename { get; }
    string CertificateCn { get; }
    string PipeName { get; }
    Uri PipeUri { get; }
    string EndPoint { get; }
    string UpdaterMutexName { get; }
    string PostUpdateConfigPath { get; }
    string MaintenanceServiceName { get; }
    string MaintenanceServiceExecutableFileName { get; }
    string SetupExecutableFileName { get; }
    string UpdaterExecutableFileName { get; }
    string PreNotificationFileName { get; }
  }
}
