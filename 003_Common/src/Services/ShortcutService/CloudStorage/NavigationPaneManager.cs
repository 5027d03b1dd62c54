/*
 * Writes and removes the per-user registry entries that make Explorer show each folder as a pinned
 * item in its navigation pane. For each folder it fills a CLSID key under HKCU Software\Classes
 * that points the shell's folder shortcut object at the target path. It then lists the CLSID in
 * the desktop namespace and hides it from the desktop. Removal deletes the same three entries by
 * CLSID.
 */
using System.Collections.Generic;
using Common.Services.RegistryService;
using Common.Services.ShortcutService.ShortcutInformation;
using Microsoft.Win32;

namespace Common.Services.ShortcutService.CloudStorage
{
    /// <summary>
    /// Pins folders to Explorer's navigation pane the way Windows documents for cloud storage
    /// providers: a per-user shell folder CLSID that points at the folder, listed in the desktop
    /// namespace and hidden from the desktop itself.
    /// </summary>
    public class NavigationPaneManager : INavigationPaneManager
    {
        private const string NameSpacePath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Desktop\NameSpace";
        private const string HideDesktopIconsPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel";
        private const string FolderShortcutInstanceClsid = "{0E5AAE11-A475-4c5b-AB00-C66DE400274E}";

        private readonly IRegistryService _registryService;

        public NavigationPaneManager(IRegistryService registryService)
        {
            _registryService = registryService;
        }

        public void AddProvidersToNavigationPane(List<ShortcutCreationInformation> shortcutCreationInformations)
        {
            // The classes key is opened once and shared by all folders. Each folder's keys are
            // disposed before the next folder starts.
            using var clsidRoot = _registryService.GetClsidRegKey();
            foreach (var info in shortcutCreationInformations)
            {
                using (var clsid = _registryService.OpenOrCreateSubRegKey(clsidRoot, info.Clsid))
                {
                    // The default value (empty name) of the CLSID key is the name Explorer shows
                    // for the item.
                    _registryService.SetValue(clsid, string.Empty, info.DisplayName);
                    _registryService.SetValue(clsid, "System.IsPinnedToNameSpaceTree", 1, RegistryValueKind.DWord);
                    // These numeric values are fixed and written the same for every folder. Only
                    // the name, icon and target path vary per folder.
                    _registryService.SetValue(clsid, "SortOrderIndex", 0x42, RegistryValueKind.DWord);
                    SetDefault(clsid, "DefaultIcon", info.IconPath, RegistryValueKind.String);
                    // ExpandString keeps %systemroot% unexpanded in the registry, and Windows
                    // expands it when the value is read.
                    SetDefault(clsid, "InProcServer32", @"%systemroot%\system32\shell32.dll", RegistryValueKind.ExpandString);
                    using (var instance = _registryService.OpenOrCreateSubRegKey(clsid, "Instance"))
                    {
                        _registryService.SetValue(instance, "CLSID", FolderShortcutInstanceClsid);
                    }
                    // A two-level relative path creates Instance and InitPropertyBag together when
                    // either is missing.
                    using (var bag = _registryService.OpenOrCreateSubRegKey(clsid, @"Instance\InitPropertyBag"))
                    {
                        _registryService.SetValue(bag, "Attributes", 0x11, RegistryValueKind.DWord);
                        // ExpandString lets a target path that holds environment variables resolve
                        // when Explorer reads it.
                        _registryService.SetValue(bag, "TargetFolderPath", info.TargetFolderPath, RegistryValueKind.ExpandString);
                    }
                    using (var shellFolder = _registryService.OpenOrCreateSubRegKey(clsid, "ShellFolder"))
                    {
                        _registryService.SetValue(shellFolder, "FolderValueFlags", 0x28, RegistryValueKind.DWord);
                        // The constant is above int.MaxValue, so unchecked is needed for the cast.
                        // A DWord is set from an int, and the cast keeps the same 32 bits.
                        _registryService.SetValue(shellFolder, "Attributes", unchecked((int)0xF080004D), RegistryValueKind.DWord);
                    }
                }

                // Opened writable from the HKCU root: the namespace entry is a sub key named by
                // the CLSID, and its default value repeats the display name.
                using (var nameSpace = _registryService.OpenOrCreateHkcuSubKey($@"{NameSpacePath}\{info.Clsid}", true))
                {
                    _registryService.SetValue(nameSpace, string.Empty, info.DisplayName);
                }
                using (var hideDesktopIcons = _registryService.OpenOrCreateHkcuSubKey(HideDesktopIconsPath, true))
                {
                    // A value named by the CLSID and set to 1 under NewStartPanel keeps the item
                    // off the desktop while it stays in the navigation pane.
                    _registryService.SetValue(hideDesktopIcons, info.Clsid, 1, RegistryValueKind.DWord);
                }
            }
        }

        public void RemoveProvidersFromNavigationPane(List<ShortcutDeletionInformation> shortcutDeletionInformations)
        {
            using var clsidRoot = _registryService.GetClsidRegKey();
            // Using OpenOrCreate here means removal creates these parent keys when they are
            // missing. Deletes of absent entries then do nothing, because the throw flags default
            // to false.
            using var nameSpace = _registryService.OpenOrCreateHkcuSubKey(NameSpacePath, true);
            using var hideDesktopIcons = _registryService.OpenOrCreateHkcuSubKey(HideDesktopIconsPath, true);
            foreach (var info in shortcutDeletionInformations)
            {
                _registryService.DeleteSubKeyTree(clsidRoot, info.Clsid);
                _registryService.DeleteSubKeyTree(nameSpace, info.Clsid);
                _registryService.DeleteValue(hideDesktopIcons, info.Clsid);
            }
        }

        /// <summary>
        /// Writes the default value of a sub key, creating the sub key when missing. It is used for
        /// DefaultIcon and InProcServer32.
        /// </summary>
        private void SetDefault(Adapter.IRegistryKey parent, string subKey, string value, RegistryValueKind kind)
        {
            using var key = _registryService.OpenOrCreateSubRegKey(parent, subKey);
            _registryService.SetValue(key, string.Empty, value, kind);
        }
    }
}
