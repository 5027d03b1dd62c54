using Updater.App.Models;

namespace Updater.App.Services
{
    /// <summary>
    /// Provides an interface for the system config handling.
    /// </summary>
    public interface ISystemConfigHandler
    {
        /// <summary>
        /// Loads the system configuration from the system files.
        /// </summary>
        /// <returns>The system configuration.</returns>
        SystemConfig LoadSystemConfig();

        /// <summary>
        /// Checks whether the supplied <see cref="SystemConfig"/> object is valid.
        /// </summary>
        /// <param name="systemConfig">The system config object to be checked.</param>
        /// <returns><c>true</c> if the supplied system config is valid, <c>false</c> otherwise.</returns>
        bool IsSystemConfigValid(SystemConfig systemConfig);
    }
}
