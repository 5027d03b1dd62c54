using System.Collections.Generic;
using Common.Services.ShortcutService.ShortcutInformation;

namespace Common.Services.ShortcutService
{
    /// <summary>
    /// Creates or updates shortcuts from ShortcutCreationInformation lists. Delete takes no list,
    /// so the implementation decides what to remove.
    /// </summary>
    public interface IShortcutService
    {
        void Create(List<ShortcutCreationInformation> shortcutCreationInformation);

        void Update(List<ShortcutCreationInformation> shortcutCreationInformations);

        void UpdateIfExists(List<ShortcutCreationInformation> shortcutCreationInformations);

        void Delete();
    }
}
