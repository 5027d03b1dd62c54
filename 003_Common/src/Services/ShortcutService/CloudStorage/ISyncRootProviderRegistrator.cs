using System.Collections.Generic;
using Common.Services.ShortcutService.ShortcutInformation;

namespace Common.Services.ShortcutService.CloudStorage
{
    /// <summary>
    /// Registers and unregisters sync root providers. It takes the same creation and deletion
    /// information lists that the navigation pane manager takes.
    /// </summary>
    public interface ISyncRootProviderRegistrator
    {
        void RegisterSyncRootProviders(List<ShortcutCreationInformation> shortcutCreationInformations);
        void UnregisterSyncRootProviders(List<ShortcutDeletionInformation> shortcutDeletionInformations);
    }
}
