namespace Updater.Common.Services
{
    /// <summary>
    /// Provides an interface for methods related to temporary folder paths.
    /// </summary>
    public interface ITempFolderPathProvider
    {
        /// <summary>
        /// Gets the temporary folder path.
        /// </summary>
        /// <returns>The temporary folder path.</returns>
        string GetTempFolderPath();
    }
}
