namespace Updater.App.Services
{
    /// <summary>
    /// Provides an interface for the self updating logic for the Maintenance Service.
    /// </summary>
    public interface IMaintenanceServiceSelfUpdater
    {
        /// <summary>
        /// Executes the self update function for the Maintenance Service.
        /// </summary>
        void Execute();
    }
}
