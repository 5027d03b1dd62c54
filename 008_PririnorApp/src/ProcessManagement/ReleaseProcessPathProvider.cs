/*
 * Supplies release-build process names and paths; only UiPath carries a location, combining the UI
 * folder with the UI process name.
 */
using App.Core.ProcessManagement;
using System.IO;

namespace Pririnor.App.ProcessManagement
{
    public class ReleaseProcessPathProvider : IProcessPathProvider
    {
        public string HubProcessName => "Pririnor.Hub";

        public string UiProcessName => "Pririnor UI";

        /// <summary>
        /// Relative to the working directory, e.g. UI\Pririnor UI.
        /// </summary>
        public string UiPath => Path.Combine("UI", UiProcessName);

        /// <summary>
        /// This path and the two below are empty strings in this provider.
        /// </summary>
        public string SyncProcessPath => "";

        public string HubProjectPath => "";

        public string ElectronPath => "";
    }
}
