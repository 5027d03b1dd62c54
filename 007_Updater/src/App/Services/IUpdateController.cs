namespace Updater.App.Services
{
    /// <summary>
    /// The update controller interface.
    /// </summary>
    public interface IUpdateController
    {
        /// <summary>
        /// Executes the upgrade process.
        /// </summary>
        void Execute();

        /// <summary>
        /// Function for continuing after the maintenance service has been updated
        /// </summary>
        void ContinueAfterMaintenanceServiceUpdate();
    }
}
