using Updater.App.Models;

namespace Updater.App.Services
{
    /// <summary>
    /// Provides an interface for the app config handling.
    /// </summary>
    public interface IAppConfigHandler
    {
        /// <summary>
        /// Loads the app configuration from app settings file.
        /// </summary>
        /// <returns>The app configuration.</returns>
        AppConfig LoadAppConfig();

        /// <summary>
        /// Checks whether the supplied <see cref="AppConfig"/> object is valid.
        /// </summary>
        /// <param name="appConfig">The app config object to be checked.</param>
        /// <returns><c>true</c> if the supplied app config is valid, <c>false</c> otherwise.</returns>
        bool IsAppConfigValid(AppConfig appConfig);
    }
}
