namespace Updater.Common.Services
{
    /// <summary>
    /// Provides an interface for methods retrieving client information.
    /// </summary>
    public interface IClientService
    {
        /// <summary>
        /// Kill the client.
        /// </summary>
        void KillClient();

        /// <summary>
        /// Start the client.
        /// </summary>
        /// <param name="path">The path to the client.</param>
        void StartClient(string path);

        /// <summary>
        /// Gets the current client path.
        /// </summary>
        /// <returns>The current client path.</returns>
        string GetCurrentClientPath();

        /// <summary>
        /// Gets the current updater path.
        /// </summary>
        /// <returns>The current updater path.</returns>
        string GetCurrentUpdaterPath();

        /// <summary>
        /// Gets the current maintenance service path.
        /// </summary>
        /// <returns>The current maintenance service path.</returns>
        string GetCurrentMaintenanceServicePath();

        /// <summary>
        /// Gets the legacy maintenance service path.
        /// </summary>
        /// <returns>The legacy maintenance service path.</returns>
        string GetLegacyMaintenanceServicePath();
    }
}
