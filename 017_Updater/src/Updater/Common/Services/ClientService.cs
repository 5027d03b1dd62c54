/*
 * Finds and controls the client and maintenance executables on disk. KillClient ends every running
 * process under each configured client name. StartClient launches a path through the shell. The
 * path getters all start from the executing assembly's location and resolve files in the updater's
 * own folder or in its parent folder.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Updater.Common.Adapter;

namespace Updater.Common.Services
{
    public class ClientService : IClientService
    {
        private readonly IPath _pathAdapter;
        private readonly IProcessFactory _processFactory;
        private readonly IUpdaterSettings _updaterSettings;

        public ClientService(IPath pathAdapter, IProcessFactory processFactory,
            IUpdaterSettings updaterSettings)
        {
            _pathAdapter = pathAdapter;
            _processFactory = processFactory;
            _updaterSettings = updaterSettings;
        }

        public void KillClient()
        {
            foreach (string processName in _updaterSettings.ClientProcessNames)
            {
                KillProcessesWithName(processName);
            }
        }

        private void KillProcessesWithName(string name)
        {
            IProcess[] processes = _processFactory.GetProcessesByName(name);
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

        public void StartClient(string path)
        {
            // UseShellExecute lets the operating system shell open the path instead of the process
            // being created directly.
            var startInfo = new ProcessStartInfo {FileName = path, UseShellExecute = true};

            _processFactory.Start(startInfo);
        }

        public string GetCurrentClientPath()
        {
            string updaterPath = GetCurrentUpdaterPath();
            // GetDirectoryName can return null for a root path; the empty string then makes the
            // combined path relative to the working directory.
            string updatePath = _pathAdapter.GetDirectoryName(updaterPath) ?? string.Empty;
            return _pathAdapter.Combine(updatePath, "..", _updaterSettings.ClientExecutableFileName);
        }

        public string GetCurrentUpdaterPath()
        {
            return Assembly.GetExecutingAssembly().Location;
        }

        public string GetCurrentMaintenanceServicePath()
        {
            string updaterPath = GetCurrentUpdaterPath();
            string updaterFolderPath = _pathAdapter.GetDirectoryName(updaterPath) ?? string.Empty;

            // Unlike the client, the maintenance service is expected in the updater's own folder.
            return _pathAdapter.Combine(updaterFolderPath, _updaterSettings.MaintenanceServiceExecutableFileName);
        }

        public string GetLegacyMaintenanceServicePath()
        {
            string updaterPath = GetCurrentUpdaterPath();
            string updaterFolderPath = _pathAdapter.GetDirectoryName(updaterPath) ?? string.Empty;

            // Same folder as the current maintenance service, but with a fixed file name instead
            // of the configured one.
            return _pathAdapter.Combine(updaterFolderPath, "MaintenanceService.exe");
        }
    }
}
