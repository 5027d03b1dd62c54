using Common.Adapter;

namespace Common.Adapter
{
    /// <summary>
    ///     Abstract away Microsoft.Win32.Registry.
    /// </summary>
    public interface IRegistry
    {
        /// <summary>
        ///     Gets a Registry key 'Value' field by 'keyName' and 'valueName', returning 'defaultValue' if not found.
        /// </summary>
        /// <param name="keyName">The 'SubKey' name within a 'Key'.</param>
        /// <param name="valueName">The 'Value' within a 'Key'.</param>
        /// <param name="defaultValue">The default value to use if the 'Value' cannot be found.</param>
        /// <returns></returns>
        object GetValue(string keyName, string valueName, object defaultValue);
    }
}
