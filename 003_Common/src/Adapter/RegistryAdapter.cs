using Microsoft.Win32;

namespace Common.Adapter;

// Calls Microsoft.Win32.Registry, which exists only on Windows.
public class RegistryAdapter : IRegistry
{
    /// <summary>
    /// keyName is a full key path starting with a root such as HKEY_CURRENT_USER; null when the
    /// key does not exist, defaultValue when the value does not.
    /// </summary>
    public object GetValue(string keyName, string valueName, object defaultValue) =>
        Registry.GetValue(keyName, valueName, defaultValue);
}
