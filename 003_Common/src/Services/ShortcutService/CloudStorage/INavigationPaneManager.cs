using System.Collections.Generic;
using Common.Services.ShortcutService.ShortcutInformation;

namespace Common.Services.ShortcutService.CloudStorage
{
    /// <summary>
    /// Adds providers to the Explorer navigation pane or removes them from it. It uses the creation
    /// and deletion information lists built by the ShortcutInformation services.
    /// </summary>
    public interface INavigationPaneManager
    {
        void AddProvidersToNavigationPane(List<ShortcutCreationInformation> shortcutCreationInformations);
        void RemoveProvidersFromNavigationPane(List<ShortcutDeletionInformation> shortcutDeletionInformations);
    }
}
