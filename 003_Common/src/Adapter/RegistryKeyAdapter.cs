/*
 * Adapts a Windows registry key to IRegistryKey in two ways. RegistryKeyAdapter forwards each call
 * to a Microsoft.Win32.RegistryKey, and HostRegistryKeyAdapter forwards the same calls to a
 * WindowsHost.RegistryKey. Every call that yields a key goes through Wrap, so a missing key
 * reaches the caller as null rather than as an adapter, and callers must check for null before
 * using the result. Each adapter owns its key: disposing the adapter disposes the wrapped key, and
 * subkeys opened from it are separate adapters that need their own disposal.
 */
using Microsoft.Win32;

namespace Common.Adapter;

// Wraps a Microsoft.Win32.RegistryKey, which exists only on Windows. Null keys from the
// framework come back as null adapters.
public class RegistryKeyAdapter : IRegistryKey
{
    private readonly RegistryKey _key;

    public RegistryKeyAdapter(RegistryKey key)
    {
        _key = key;
    }

    /// <summary>
    /// Returns null for a null key, which is how OpenSubKey reports a subkey that does not exist.
    /// </summary>
    public static IRegistryKey Wrap(RegistryKey key) => key == null ? null : new RegistryKeyAdapter(key);

    /// <summary>
    /// The wrapped _key is not used here, so the result is a new base key chosen only by the hive
    /// and view arguments.
    /// </summary>
    public IRegistryKey OpenBaseKey(RegistryHive localMachine, RegistryView registryView) =>
        Wrap(RegistryKey.OpenBaseKey(localMachine, registryView));

    public IRegistryKey OpenSubKey(string name) => Wrap(_key.OpenSubKey(name));

    public IRegistryKey OpenSubKey(string name, bool writable) => Wrap(_key.OpenSubKey(name, writable));

    public void DeleteSubKeyTree(string subKey) => _key.DeleteSubKeyTree(subKey);

    public void DeleteSubKeyTree(string subKey, bool throwOnMissingSubKey) => _key.DeleteSubKeyTree(subKey, throwOnMissingSubKey);

    /// <summary>
    /// Opens the subkey when it already exists and creates it otherwise; in both cases the caller
    /// owns the returned adapter.
    /// </summary>
    public IRegistryKey CreateSubKey(string subKey) => Wrap(_key.CreateSubKey(subKey));

    public string[] GetValueNames() => _key.GetValueNames();

    public object GetValue(string name) => _key.GetValue(name);

    public RegistryValueKind GetValueKind(string name) => _key.GetValueKind(name);

    public void SetValue(string name, object value) => _key.SetValue(name, value);

    public void SetValue(string name, object value, RegistryValueKind valueKind) => _key.SetValue(name, value, valueKind);

    public string[] GetSubKeyNames() => _key.GetSubKeyNames();

    public void DeleteValue(string name, bool throwOnMissingValue) => _key.DeleteValue(name, throwOnMissingValue);

    public void Dispose() => _key.Dispose();
}

// Wraps a key of the Windows host stand-in's registry (stubs/WindowsHost), used where the system
// is not Windows.
public class HostRegistryKeyAdapter : IRegistryKey
{
    private readonly WindowsHost.RegistryKey _key;

    public HostRegistryKeyAdapter(WindowsHost.RegistryKey key)
    {
        _key = key;
    }

    /// <summary>
    /// Follows the same null rule as RegistryKeyAdapter.Wrap, applied to keys of the WindowsHost
    /// registry.
    /// </summary>
    public static IRegistryKey Wrap(WindowsHost.RegistryKey key) => key == null ? null : new HostRegistryKeyAdapter(key);

    public IRegistryKey OpenBaseKey(RegistryHive localMachine, RegistryView registryView) =>
        Wrap(WindowsHost.RegistryKey.OpenBaseKey(localMachine, registryView));

    public IRegistryKey OpenSubKey(string name) => Wrap(_key.OpenSubKey(name));

    public IRegistryKey OpenSubKey(string name, bool writable) => Wrap(_key.OpenSubKey(name, writable));

    public void DeleteSubKeyTree(string subKey) => _key.DeleteSubKeyTree(subKey);

    public void DeleteSubKeyTree(string subKey, bool throwOnMissingSubKey) => _key.DeleteSubKeyTree(subKey, throwOnMissingSubKey);

    public IRegistryKey CreateSubKey(string subKey) => Wrap(_key.CreateSubKey(subKey));

    public string[] GetValueNames() => _key.GetValueNames();

    public object GetValue(string name) => _key.GetValue(name);

    public RegistryValueKind GetValueKind(string name) => _key.GetValueKind(name);

    public void SetValue(string name, object value) => _key.SetValue(name, value);

    public void SetValue(string name, object value, RegistryValueKind valueKind) => _key.SetValue(name, value, valueKind);

    public string[] GetSubKeyNames() => _key.GetSubKeyNames();

    public void DeleteValue(string name, bool throwOnMissingValue) => _key.DeleteValue(name, throwOnMissingValue);

    public void Dispose() => _key.Dispose();
}
