/*
 * Stops and starts the client application and works out client and maintenance service executable
 * paths from the running updater's location. The client is expected one folder above the updater,
 * the maintenance service beside it.
 */
using System;
using System.Diagnostics;
using Updater.Common.Adapter;

namespace Updater.Common.Services
{
    public class ClientService : IClientService
    {
        private readonly IPath _pathAdapter;
        private readonly IProcessFactory _processFactory;
        private readonly IUpdaterSettings _updaterSettings;

        public ClientService(IPath pathAdapter, IProcessFactory processFactory, IUpdaterSettings updaterSettings)
        {
            _pathAdapter = pathAdapter;
            _processFactory = processFactory;
            _updaterSettings = updaterSettings;
        }

        public void KillClient()
        {
            // Every configured process name is handled, and every running process matching it is
            // killed, not just the first.
            foreach (var clientProcessName in _updaterSettings.ClientProcessNames)
            {
                KillProcessesWithName(clientProcessName);
            }
        }

        private void KillProcessesWithName(string name)
        {
            var processes = _processFactory.GetProcessesByName(name);
            foreach (IProcess process in processes)
            {
                // Kill throws if the process has already exited or access is denied; that instance
                // is skipped so the remaining kills still run.
                try
                {
                    process.Kill();
                }
                catch (InvalidOperationException)
                {
                }
                catch (System.ComponentModel.Win32Exception)
                {
                }
            }
        }

        /// <summary>
        /// With UseShellExecute the path is opened through the shell; the started process is not
        /// waited for.
        /// </summary>
        public void StartClient(string path)
        {
            var startInfo = new ProcessStartInfo()
            {
                FileName = path,
                UseShellExecute = true
            };
            _processFactory.Start(startInfo);
        }

        public string GetCurrentClientPath()
        {
            var updaterPath = GetCurrentUpdaterPath();
            // If the directory comes back null, the empty fallback makes the combined result a
            // relative path.
            var directoryName = _pathAdapter.GetDirectoryName(updaterPath) ?? string.Empty;
            // Example: an updater at C:\App\Upd\Updater.exe yields C:\App\Upd\..\ plus the client
            // file name from settings, i.e. one folder up.
            return _pathAdapter.Combine(directoryName, "..", _updaterSettings.ClientExecutableFileName);
        }

        public string GetCurrentUpdaterPath()
        {
            // Location of the assembly holding this class, not necessarily of the process's entry
            // executable.
            return System.Reflection.Assembly.GetExecutingAssembly().Location;
        }

        public string GetCurrentMaintenanceServicePath()
        {
            var updaterPath = GetCurrentUpdaterPath();
            var directoryName = _pathAdapter.GetDirectoryName(updaterPath) ?? string.Empty;
            return _pathAdapter.Combine(directoryName, _updaterSettings.MaintenanceServiceExecutableFileName);
        }

        public string GetLegacyMaintenanceServicePath()
        {
            var updaterPath = GetCurrentUpdaterPath();
            var directoryName = _pathAdapter.GetDirectoryName(updaterPath) ?? string.Empty;
            // Fixed file name, unlike the current path, which comes from settings.
            return _pathAdapter.Combine(directoryName, "MaintenanceService.exe");
        }

    }
}
