using System.Collections.Generic;

namespace Common.Services.ShortcutService.ShortcutInformation
{
    /// <summary>
    /// Builds shortcut creation information. It returns either the full list or the single entry
    /// for the alias folder or the team folder root.
    /// </summary>
    public interface IShortcutCreationInformationService
    {
        List<ShortcutCreationInformation> GetShortcutCreationInformation();
        ShortcutCreationInformation GetShortcutCreationInformationForAliasFolder();
        ShortcutCreationInformation GetShortcutCreationInformationForTeamFolderRoot();
    }
}
