/*
 * Gives access to registry keys through IRegistryKey. Root hives are opened in their 64-bit view,
 * sub keys are opened or created on demand, and a sub key can be renamed by a recursive copy
 * followed by a delete. Most members forward straight to the given key. Members that open or
 * create keys return new handles, which callers such as NavigationPaneManager dispose with using.
 */
using System;
using Common.Adapter;
using Microsoft.Win32;

namespace Common.Services.RegistryService
{
    /// <summary>
    /// Registry access through IRegistryKey; the root keys are the 64-bit views of the Windows
    /// registry, elsewhere the hives of the Windows host stand-in (stubs/WindowsHost).
    /// </summary>
    public class RegistryService : IRegistryService
    {
        private const string OverlayIdentifiersPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ShellIconOverlayIdentifiers";
        private const string ClassesPath = @"Software\Classes";
        private const string ProfileListPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList";

        /// <summary>
        /// Registry64 selects the 64-bit view even from a 32-bit process, so SOFTWARE paths are not
        /// redirected to WOW6432Node. Off Windows the same hive is opened from
        /// WindowsHost.RegistryKey behind a separate adapter.
        /// </summary>
        private static IRegistryKey OpenBase(RegistryHive hive) => OperatingSystem.IsWindows()
            ? RegistryKeyAdapter.Wrap(RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
            : HostRegistryKeyAdapter.Wrap(WindowsHost.RegistryKey.OpenBaseKey(hive, RegistryView.Registry64));

        /// <summary>
        /// Copies the key with its values and sub keys to the new name, then deletes the old key.
        /// False when the key does not exist or the new name is taken.
        /// </summary>
        public bool RenameSubKey(IRegistryKey parentKey, string subKeyName, string newSubKeyName)
        {
            using var source = parentKey.OpenSubKey(subKeyName);
            // A missing source returns false before anything is created. Checking the new name
            // first keeps an existing key from being merged into.
            if (source == null || IsSubKeyExists(parentKey, newSubKeyName))
            {
                return false;
            }

            // target is closed before the old tree is deleted. If the copy throws, the old key
            // stays in place next to the partly copied new key, and no delete happens.
            using (var target = parentKey.CreateSubKey(newSubKeyName))
            {
                CopyKey(source, target);
            }
            parentKey.DeleteSubKeyTree(subKeyName);
            return true;
        }

        /// <summary>
        /// Copies each value with its kind, so a DWord stays a DWord, the default value included.
        /// It then recurses depth-first, creating each sub key under target before filling it.
        /// </summary>
        private static void CopyKey(IRegistryKey source, IRegistryKey target)
        {
            foreach (var name in source.GetValueNames())
            {
                target.SetValue(name, source.GetValue(name), source.GetValueKind(name));
            }

            foreach (var name in source.GetSubKeyNames())
            {
                using var sourceChild = source.OpenSubKey(name);
                using var targetChild = target.CreateSubKey(name);
                CopyKey(sourceChild, targetChild);
            }
        }

        /// <summary>
        /// OpenOrCreateSubRegKey opens the key writable by default, so this needs write access to
        /// HKLM even when the key already exists.
        /// </summary>
        public IRegistryKey GetOverlayIdentifiersRootKeyName() => OpenOrCreateSubRegKey(GetHklmRegKey(), OverlayIdentifiersPath);

        public IRegistryKey GetHkcuRegKey() => OpenBase(RegistryHive.CurrentUser);

        public IRegistryKey GetHklmRegKey() => OpenBase(RegistryHive.LocalMachine);

        public IRegistryKey GetClsidRegKey() => OpenOrCreateSubRegKey(GetClassesRegKey(), "CLSID");

        public IRegistryKey GetHkUsersRegKey() => OpenBase(RegistryHive.Users);

        /// <summary>
        /// Tries the existing key first, with the requested access, and creates it only when
        /// OpenSubKey returns null. With writable false, a key that does not exist is still
        /// created.
        /// </summary>
        public IRegistryKey OpenOrCreateSubRegKey(IRegistryKey parentKey, string relativeChildPath, bool writable = true) =>
            parentKey.OpenSubKey(relativeChildPath, writable) ?? parentKey.CreateSubKey(relativeChildPath);

        public void SetValue(IRegistryKey regKey, string name, object value) => regKey.SetValue(name, value);

        public void SetValue(IRegistryKey regKey, string name, object value, RegistryValueKind registryValueKind) =>
            regKey.SetValue(name, value, registryValueKind);

        public IRegistryKey OpenSubKey(IRegistryKey hKey, string name, bool writable = false) => hKey.OpenSubKey(name, writable);

        public IRegistryKey OpenHkcuSubKey(string name, bool writable = false) => GetHkcuRegKey().OpenSubKey(name, writable);

        public IRegistryKey OpenOrCreateHkcuSubKey(string name, bool writable = false) => OpenOrCreateSubRegKey(GetHkcuRegKey(), name, writable);

        public void DeleteSubKeyTree(IRegistryKey parentKey, string subKeyName, bool throwOnMissingValue = false) =>
            parentKey.DeleteSubKeyTree(subKeyName, throwOnMissingValue);

        /// <summary>
        /// Opens the sub key only to test it and disposes it at once. A null result from OpenSubKey
        /// means the key does not exist.
        /// </summary>
        public bool IsSubKeyExists(IRegistryKey syncRootManagerKey, string cloudStorageProviderPlaceholder)
        {
            using var key = syncRootManagerKey.OpenSubKey(cloudStorageProviderPlaceholder);
            return key != null;
        }

        public void DeleteValue(IRegistryKey key, string name, bool throwOnMissingValue = false) => key.DeleteValue(name, throwOnMissingValue);

        /// <summary>
        /// The folder that holds the user profiles, e.g. C:\Users.
        /// </summary>
        public string GetUsersFolder()
        {
            using var profileList = GetHklmRegKey().OpenSubKey(ProfileListPath);
            // ProfilesDirectory can hold environment variables such as %SystemDrive%, so it is
            // expanded. When the key or value is missing, the result is an empty string.
            return Environment.ExpandEnvironmentVariables(profileList?.GetValue("ProfilesDirectory") as string ?? string.Empty);
        }

        /// <summary>
        /// Classes under HKCU, so the per-user CLSID keys written by NavigationPaneManager do not
        /// need machine-wide rights.
        /// </summary>
        public IRegistryKey GetClassesRegKey() => OpenOrCreateSubRegKey(GetHkcuRegKey(), ClassesPath);

        public string[] GetSubKeyNames(IRegistryKey key) => key.GetSubKeyNames();
    }
}
