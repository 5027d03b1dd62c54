/*
 * Writes, rewrites and removes shell links to the synced folders in the profile's Links folder.
 * Create drives a late-bound shell object to save one link per entry. Update and UpdateIfExists go
 * through Create, and Delete removes files by the names the deletion information service lists;
 * LinkPath places every one of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Services.ShortcutService.ShortcutInformation;

namespace Common.Services.ShortcutService.FavouriteShortcut
{
    /// <summary>
    /// Before Windows 10: the folders appear as shell links in the user's Links (Favourites)
    /// folder, written through the WScript.Shell COM object (elsewhere through the Windows host
    /// stand-in, stubs/WindowsHost).
    /// </summary>
    public class FavoritesShortcutService : IShortcutService
    {
        private readonly IShortcutDeletionInformationService _shortcutDeletionInformationService;

        public FavoritesShortcutService(IShortcutDeletionInformationService shortcutDeletionInformationService)
        {
            _shortcutDeletionInformationService = shortcutDeletionInformationService;
        }

        private static string LinksFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Links");

        public void Create(List<ShortcutCreationInformation> shortcutCreationInformation)
        {
            dynamic shell = OperatingSystem.IsWindows()
                ? Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell") ?? throw new PlatformNotSupportedException("WScript.Shell is not available."))
                : new WindowsHost.WshShell();
            // Every Windows profile has its Links folder; a home elsewhere may lack it.
            Directory.CreateDirectory(LinksFolder);
            foreach (var info in shortcutCreationInformation)
            {
                dynamic link = shell.CreateShortcut(LinkPath(info.LinkName));
                link.TargetPath = info.TargetFolderPath;
                // Written as path,index; index 0 takes the first icon, so icon.ico becomes
                // icon.ico,0.
                link.IconLocation = info.IconPath + ",0";
                link.Save();
            }
        }

        public void Update(List<ShortcutCreationInformation> shortcutCreationInformations) => Create(shortcutCreationInformations);

        public void UpdateIfExists(List<ShortcutCreationInformation> shortcutCreationInformations)
        {
            // An entry whose link file is gone is left out, so it is not recreated; with none
            // left, Create is skipped and no shell object is started.
            var existing = shortcutCreationInformations.Where(info => File.Exists(LinkPath(info.LinkName))).ToList();
            if (existing.Any())
            {
                Create(existing);
            }
        }

        public void Delete()
        {
            foreach (var info in _shortcutDeletionInformationService.GetShortcutDeletionInformation())
            {
                // File.Delete does not throw when the link file is already gone.
                File.Delete(LinkPath(info.LinkName));
            }
        }

        private static string LinkPath(string linkName) => Path.Combine(LinksFolder, linkName);
    }
}
