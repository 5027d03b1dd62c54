using Updater.Common.Models;

namespace Updater.Common.Services
{
    /// <summary>
    /// Provides an interface for methods related to file downloads.
    /// </summary>
    public interface IDownloader
    {
        /// <summary>
        /// Downloads the latest update configuration.
        /// </summary>
        /// <returns>The update configuration.</returns>
        UpdateConfig DownloadUpdateConfig();

        /// <summary>
        /// Downloads the update.
        /// </summary>
        /// <param name="downloadAddress">The download address.</param>
        /// <returns>The path of the downloaded file.</returns>
        string DownloadUpdate(string downloadAddress);
    }
}
