namespace Updater.App.Services
{
    /// <summary>
    /// Provides an interface for the main update logic.
    /// </summary>
    public interface IUpdater
    {
        /// <summary>
        /// Executes the main update process.
        /// </summary>
        void Execute();
    }
}
