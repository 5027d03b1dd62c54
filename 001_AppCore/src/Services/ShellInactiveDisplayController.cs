/*
 * Shell display controller used when shell extensions are off: every overlay icon query answers
 * false, and for a single selected item the menu turns on the context menu, turns off the share
 * entries and asks the shell extensions service only about the copy entry.
 */
using System.Linq;

using WCFClient;

namespace App.Core.Services
{
    public class ShellInactiveDisplayController : IShellDisplayController
    {
        private IShellExtensionsService shellExtensionsService;

        public ShellInactiveDisplayController(IShellExtensionsService shellExtensionsService)
        {
            this.shellExtensionsService = shellExtensionsService;
        }

        public bool CanShowToSyncIcon(string path) => false;

        public bool CanShowToSyncIconForCrypt(string path) => false;

        public bool CanShowInSyncIcon(string path) => false;

        public bool CanShowInSyncIconForCrypt(string path) => false;

        public bool CanShowFailedIcon(string path) => false;

        public bool CanShowFailedIconForCrypt(string path) => false;

        public bool[] CanShowMenu(string[] selectedPaths, string folderPath)
        {
            var selectedPath = selectedPaths.FirstOrDefault();
            // Left untouched, this config gives ShellMenuConfig's defaults for empty or multiple
            // selections.
            var config = new ShellMenuConfig();

            if (selectedPaths.Length != 1 || selectedPath == null)
            {
                return config.ToArray();
            }

            config.ShowContextMenu = true;
            // Create-share and edit-share stay off, and the container entry keeps its default;
            // only the copy entry depends on the selected path.
            config.ShowCreateShare = false;
            config.ShowEditShare = false;
            config.ShowCopyItem = shellExtensionsService.CanShowCopyMenu(selectedPath);

            return config.ToArray();
        }
    }
}
