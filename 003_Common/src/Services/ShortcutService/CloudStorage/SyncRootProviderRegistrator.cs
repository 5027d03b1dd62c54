/*
 * Registers and removes each folder as a sync root under the machine-wide SyncRootManager key. The
 * sub key name comes from the placeholder service. The folder whose CLSID matches the team-folder
 * root gets the team-folder id, and every other folder gets the app's id, so at most two sync root
 * keys exist per user. Each key points back to the navigation pane CLSID and maps the current
 * Windows user's SID to the target folder.
 */
using System.Collections.Generic;
using Common.Services.AppService;
using Common.Services.RegistryService;
using Common.Services.ShortcutService.ShortcutInformation;
using Common.Services.WindowsIdentityService;

namespace Common.Services.ShortcutService.CloudStorage
{
    /// <summary>
    /// Registers each folder as a sync root under Explorer's SyncRootManager key (machine-wide, so
    /// it needs write access to HKLM). The team-folder root is recognised by its CLSID.
    /// </summary>
    public class SyncRootProviderRegistrator : ISyncRootProviderRegistrator
    {
        private const string SyncRootManagerPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\SyncRootManager";

        private readonly IRegistryService _registryService;
        private readonly IProviderPlaceholderService _providerPlaceholderService;
        private readonly IAppService _appService;
        private readonly IWindowsIdentityService _windowsIdentityService;

        public SyncRootProviderRegistrator(IRegistryService registryService, IProviderPlaceholderService providerPlaceholderService,
            IAppService appService, IWindowsIdentityService windowsIdentityService)
        {
            _registryService = registryService;
            _providerPlaceholderService = providerPlaceholderService;
            _appService = appService;
            _windowsIdentityService = windowsIdentityService;
        }

        public void RegisterSyncRootProviders(List<ShortcutCreationInformation> shortcutCreationInformations)
        {
            // The manager key is created when missing, and every folder's sync root is written
            // under this one handle.
            using var manager = _registryService.OpenOrCreateSubRegKey(_registryService.GetHklmRegKey(), SyncRootManagerPath);
            foreach (var info in shortcutCreationInformations)
            {
                // If info.Clsid equals the team-folder root CLSID, the key is
                // AppName!SID!TeamFolderDisplayName; otherwise it is AppName!SID!AppName.
                using var syncRoot = _registryService.OpenOrCreateSubRegKey(manager, PlaceholderOf(info.Clsid));
                _registryService.SetValue(syncRoot, "DisplayNameResource", info.DisplayName);
                // IconResource takes a path followed by an icon index, so C:\app\icon.ico becomes
                // C:\app\icon.ico,0, the first icon in the file.
                _registryService.SetValue(syncRoot, "IconResource", info.IconPath + ",0");
                _registryService.SetValue(syncRoot, "NamespaceCLSID", info.Clsid);
                using var userSyncRoots = _registryService.OpenOrCreateSubRegKey(syncRoot, "UserSyncRoots");
                // The value name is the current user's SID, and its data is that user's folder
                // path.
                _registryService.SetValue(userSyncRoots, _windowsIdentityService.GetWindowsSid(), info.TargetFolderPath);
            }
        }

        public void UnregisterSyncRootProviders(List<ShortcutDeletionInformation> shortcutDeletionInformations)
        {
            // Opened for write without creating, so unregistering where nothing was ever
            // registered returns without touching HKLM.
            using var manager = _registryService.OpenSubKey(_registryService.GetHklmRegKey(), SyncRootManagerPath, true);
            if (manager == null)
            {
                return;
            }

            foreach (var info in shortcutDeletionInformations)
            {
                // Several non-team CLSIDs map to the same key. After the first delete the rest
                // find nothing, and DeleteSubKeyTree does not throw on a missing key.
                _registryService.DeleteSubKeyTree(manager, PlaceholderOf(info.Clsid));
            }
        }

        /// <summary>
        /// The comparison ignores case, so a CLSID in lower or upper case selects the team-folder
        /// id alike.
        /// </summary>
        private string PlaceholderOf(string clsid) =>
            string.Equals(clsid, _appService.GetCloudStorageProviderTeamFolderRootClsid(), System.StringComparison.OrdinalIgnoreCase)
                ? _providerPlaceholderService.GetCloudStorageProviderTeamFolderRootPlaceholder()
                : _providerPlaceholderService.GetCloudStorageProviderPlaceholder();
    }
}
