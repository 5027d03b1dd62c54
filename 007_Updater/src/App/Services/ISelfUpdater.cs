namespace Updater.App.Services
{
    /// <summary>
    /// Provides an interface for the self updating logic for the Updater.
    /// </summary>
    public interface ISelfUpdater
    {
        /// <summary>
        /// Executes the self update function for the Updater.
        /// </summary>
        void Execute();
    }
}
