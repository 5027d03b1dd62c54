using System.Collections.Generic;

namespace Common.Services.ShortcutService.ShortcutInformation
{
    /// <summary>
    /// Builds the list of shortcuts to delete, passed to the removal methods.
    /// </summary>
    public interface IShortcutDeletionInformationService
    {
        List<ShortcutDeletionInformation> GetShortcutDeletionInformation();
    }
}
