/*
 * Supplies development paths to the sync process, hub project, UI folder and Electron executable,
 * each built with Path.Combine relative to the working directory.
 */
using App.Core.HubCommunication;
using App.Core.ProcessManagement;
using System.IO;

namespace Pririnor.App.ProcessManagement
{
    public class DebugProcessPathProvider : IProcessPathProvider
    {
        public virtual string SyncProcessPath => Path.Combine("..", "..", "..","..", "Pririnor.Sync", "bin", "x86", "Debug");

        public string HubProjectPath => Path.Combine("..", "..", "..", "..", "Hub", HubProcessName);

        public string UiPath => Path.Combine("..", "..", "..", "..", "fenbenix.ui");

        /// <summary>
        /// Climbs three levels, not four like the other paths, so it resolves from a different base
        /// folder than UiPath.
        /// </summary>
        public string ElectronPath => Path.Combine("..", "..", "..", "fenbenix.ui", "node_modules", "electron", "dist", "electron.exe");

        public string HubProcessName => "Hub.csproj";

        public string UiProcessName => "fenbenix.ui";
    }
}
