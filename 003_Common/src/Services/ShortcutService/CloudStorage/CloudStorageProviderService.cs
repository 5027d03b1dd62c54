/*
 * Adds, refreshes and removes the app's folders as cloud storage providers in Explorer. It drives
 * two registrars in order: first the navigation pane entries under the per-user CLSID keys, then
 * the sync root entries under SyncRootManager. Explorer is refreshed last so the change shows.
 * Removal takes its list from the deletion information service, not from the caller, and
 * UpdateIfExists rewrites only folders whose CLSID key is already present.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Services.RegistryService;
using Common.Services.ShortcutService.ShortcutInformation;

namespace Common.Services.ShortcutService.CloudStorage
{
    /// <summary>
    /// Windows 10 and later: the folders appear as cloud storage providers in Explorer's navigation
    /// pane and as sync roots.
    /// </summary>
    public class CloudStorageProviderService : IShortcutService
    {
        private readonly INavigationPaneManager _navigationPaneManager;
        private readonly ISyncRootProviderRegistrator _syncRootProviderRegistrator;
        private readonly IShortcutDeletionInformationService _shortcutDeletionInformationService;
        private readonly IWindowsFileExplorer _windowsFileExplorer;
        private readonly IRegistryService _registryService;

        public CloudStorageProviderService(INavigationPaneManager navigationPaneManager, ISyncRootProviderRegistrator syncRootProviderRegistrator,
            IShortcutDeletionInformationService shortcutDeletionInformationService, IWindowsFileExplorer windowsFileExplorer,
            IRegistryService registryService)
        {
            _navigationPaneManager = navigationPaneManager;
            _syncRootProviderRegistrator = syncRootProviderRegistrator;
            _shortcutDeletionInformationService = shortcutDeletionInformationService;
            _windowsFileExplorer = windowsFileExplorer;
            _registryService = registryService;
        }

        public void Create(List<ShortcutCreationInformation> shortcutCreationInformation)
        {
            // The sync root written next stores this CLSID as its NamespaceCLSID. Refresh runs
            // only after both registrars, so Explorer reloads finished entries.
            _navigationPaneManager.AddProvidersToNavigationPane(shortcutCreationInformation);
            _syncRootProviderRegistrator.RegisterSyncRootProviders(shortcutCreationInformation);
            _windowsFileExplorer.Refresh();
        }

        /// <summary>
        /// Rewrites the entries, so a changed path or name takes effect.
        /// </summary>
        public void Update(List<ShortcutCreationInformation> shortcutCreationInformations) => Create(shortcutCreationInformations);

        public void UpdateIfExists(List<ShortcutCreationInformation> shortcutCreationInformations)
        {
            using var clsidRoot = _registryService.GetClsidRegKey();
            // A folder counts as present when its CLSID sub key exists under HKCU
            // Software\Classes\CLSID, a key GetClsidRegKey creates when missing. For two infos of
            // which only one was created before, only that one is rewritten; when none match,
            // Explorer is not refreshed.
            var existing = shortcutCreationInformations.Where(info => _registryService.IsSubKeyExists(clsidRoot, info.Clsid)).ToList();
            if (existing.Any())
            {
                Create(existing);
            }
        }

        public void Delete()
        {
            // Removal does not depend on what Create was given. Registrars delete with the
            // throw-on-missing flags left false, so entries that were never written are skipped
            // without error.
            var deletionInformation = _shortcutDeletionInformationService.GetShortcutDeletionInformation();
            _navigationPaneManager.RemoveProvidersFromNavigationPane(deletionInformation);
            _syncRootProviderRegistrator.UnregisterSyncRootProviders(deletionInformation);
            _windowsFileExplorer.Refresh();
        }
    }
}
