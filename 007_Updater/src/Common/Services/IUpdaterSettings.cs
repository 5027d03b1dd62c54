using Updater.Common.Enumerations;
using System;
using System.Collections.Generic;

namespace Updater.Common.Services
{
    /// <summary>
    /// Wrapper for default string or path value in use in module codes
    /// </summary>
    public interface IUpdaterSettings
    {
        /// <summary>
        /// Gets the application name
        /// </summary>
        string AppName { get; }

        /// <summary>
        /// Gets the application's default language string.
        /// </summary>
        string AppFallbackLanguage { get; }

        /// <summary>
        /// Gets the client execuable file name
        /// </summary>
        string ClientExecutableFileName { get; }

        /// <summary>
        /// Gets a string array of client process names to be compared with a list of running processes in order to check any
        /// running client before an update routine starts.
        /// </summary>
        string[] ClientProcessNames { get; }

        /// <summary>
        /// Gets the channel configuration's filename and path.
        /// </summary>
        string ChannelConfigPath { get; }

        /// <summary>
        /// Gets the dictionary of supported channels and the corresponding update config url.
        /// </summary>
        Dictionary<ChannelType, string> UpdateConfigUrls { get; }

        /// <summary>
        /// Gets the dictionary of supported channels and the corresponding whitelist url.
        /// </summary>
        Dictionary<ChannelType, string> WhiteListUrls { get; }

        /// <summary>
        /// Gets the remote update config's filename.
        /// </summary>
        string UpdateConfigFilename { get; }

        /// <summary>
        /// Gets the update service certificate's common name.
        /// </summary>
        string CertificateCn { get; }

        /// <summary>
        /// Gets the pipe's name.
        /// </summary>
        string PipeName { get; }

        /// <summary>
        /// Gets the pipe's uri.
        /// </summary>
        Uri PipeUri { get; }

        /// <summary>
        /// Gets the pipe's endpoint.
        /// </summary>
        string EndPoint { get; }

        /// <summary>
        /// Gets the updater's mutex name.
        /// </summary>
        string UpdaterMutexName { get; }

        /// <summary>
        /// Gets the fenbenix post update config filename and path
        /// </summary>
        string PostUpdateConfigPath { get; }

        /// <summary>
        /// Gets the maintenance service's name.
        /// </summary>
        string MaintenanceServiceName { get; }

        /// <summary>
        /// Gets the maintenance service executable file name
        /// </summary>
        string MaintenanceServiceExecutableFileName { get; }

        /// <summary>
        /// Gets the setup.exe file name
        /// </summary>
        string SetupExecutableFileName { get; }

        /// <summary>
        /// Gets the updater file name
        /// </summary>
        string UpdaterExecutableFileName { get; }

        /// <summary>
        /// Gets the pre-notification's filename.
        /// </summary>
        string PreNotificationFileName { get; }

    }
}
