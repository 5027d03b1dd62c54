using Microsoft.Win32;

namespace Common.Adapter;

// Calls Microsoft.Win32.Registry on Windows, elsewhere the Windows host stand-in (stubs/WindowsHost).
public class RegistryAdapter : IRegistry
{
    /// <summary>
    /// keyName is a full key path starting with a root such as HKEY_CURRENT_USER; null when the
    /// key does not exist, defaultValue when the value does not.
    /// </summary>
    public object GetValue(string keyName, string valueName, object defaultValue) =>
        OperatingSystem.IsWindows()
            ? Registry.GetValue(keyName, valueName, defaultValue)
            : WindowsHost.RegistryKey.GetValue(keyName, valueName, defaultValue);
}
