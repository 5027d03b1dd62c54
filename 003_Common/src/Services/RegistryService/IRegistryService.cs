/*
 * Wraps registry access behind IRegistryKey. It provides root keys for HKCU, HKLM, HKU, classes
 * and CLSID, and opens or creates subkeys. It also sets and deletes values, and renames, deletes
 * and lists subkeys. The two SetValue overloads let the caller pass a RegistryValueKind or leave
 * it out.
 */
using Common.Adapter;

namespace Common.Services.RegistryService
{
    public interface IRegistryService
    {
        bool RenameSubKey(IRegistryKey parentKey, string subKeyName, string newSubKeyName);
        IRegistryKey GetOverlayIdentifiersRootKeyName();
        IRegistryKey GetHkcuRegKey();
        IRegistryKey GetHklmRegKey();
        IRegistryKey GetClsidRegKey();
        IRegistryKey GetHkUsersRegKey();
        /// <summary>
        /// writable defaults to true here but to false for OpenSubKey, OpenHkcuSubKey and
        /// OpenOrCreateHkcuSubKey, so calls that rely on defaults get different access.
        /// </summary>
        IRegistryKey OpenOrCreateSubRegKey(IRegistryKey parentKey, string relativeChildPath, bool writable = true);

        void SetValue(IRegistryKey regKey, string name, object value);

        void SetValue(IRegistryKey regKey, string name, object value,
            Microsoft.Win32.RegistryValueKind registryValueKind);

        IRegistryKey OpenSubKey(IRegistryKey hKey, string name, bool writable = false);
        IRegistryKey OpenHkcuSubKey(string name, bool writable = false);
        IRegistryKey OpenOrCreateHkcuSubKey(string name, bool writable = false);
        void DeleteSubKeyTree(IRegistryKey parentKey, string subKeyName, bool throwOnMissingValue = false);
        bool IsSubKeyExists(IRegistryKey syncRootManagerKey, string cloudStorageProviderPlaceholder);

        void DeleteValue(IRegistryKey key, string name, bool throwOnMissingValue = false);

        string GetUsersFolder();

        IRegistryKey GetClassesRegKey();

        string[] GetSubKeyNames(IRegistryKey key);
    }
}
