namespace Common.Services.ExplorerService
{
    /// <summary>
    /// Restarts Explorer and ends the DbBrowser process.
    /// </summary>
    public interface IProcessKiller
    {
        void RestartExplorer();
        void KillDbBrowser();
    }
}
