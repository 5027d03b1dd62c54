/*
 * Finds every running process with the UI process name that the path provider gives, and kills
 * each one.
 */
using Common.Adapter;
using App.Core.ProcessManagement;

namespace App.Core.HubCommunication.LifetimeManagement
{
    public class UiProcessKiller : IUiProcessKiller
    {
        private readonly IProcessPathProvider _processPathProvider;
        private readonly IProcessFactory _processFactory;

        public UiProcessKiller(IProcessPathProvider processPathProvider,
            IProcessFactory processFactory)
        {
            _processPathProvider = processPathProvider;
            _processFactory = processFactory;
        }

        public void KillAllUIs()
        {
            // The empty catch swallows any exception from looking up or killing processes. A
            // failure on one process ends the loop and leaves later matches running, and the
            // caller cannot tell.
            try
            {
                var processesByName = _processFactory.GetProcessesByName(_processPathProvider.UiProcessName);
                foreach (var p in processesByName)
                {
                    p.Kill();
                }
            }

            catch
            {
            }
        }
    }
}
