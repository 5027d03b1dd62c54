using System.Diagnostics;

namespace Common.Services.ExplorerService
{
    public class ProcessKiller : IProcessKiller
    {
        public void RestartExplorer()
        {
            // Explorer is killed rather than asked to close; the existing comment relies on it
            // restarting by itself.
            KillProcesses(Process.GetProcessesByName("explorer")); // will automatically restart itself
        }

        public void KillDbBrowser()
        {
            KillProcesses(Process.GetProcessesByName("DB Browser for SQLite"));
        }

        /// <summary>
        /// Failures on a single process are swallowed so that one process that is already gone or
        /// access-denied does not stop the rest from being killed.
        /// </summary>
        private static void KillProcesses(Process[] processesToKill)
        {
            foreach (var process in processesToKill)
            {
                try
                {
                    process.Kill();
                    process.WaitForExit(3000); // will wait for 3s, or return directly if process was already killed
                }
                catch
                {
                }
            }
        }
    }
}
