using System;

namespace Updater.Common.Services
{
    /// <summary>
    /// Provides an interface for methods related to version handling.
    /// </summary>
    public interface IVersionHandler
    {
        /// <summary>
        /// Gets the current client version.
        /// </summary>
        /// <returns>The current client version.</returns>
        Version GetCurrentClientVersion();

        /// <summary>
        /// Gets the current updater version.
        /// </summary>
        /// <returns>The current updater version.</returns>
        Version GetCurrentUpdaterVersion();

        /// <summary>
        /// Gets the current maintenance service version.
        /// </summary>
        /// <returns>The current maintenance service version.</returns>
        Version GetCurrentMaintenanceServiceVersion();
    }
}
