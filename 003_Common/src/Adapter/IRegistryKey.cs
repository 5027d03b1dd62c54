using System;
using Common.Infrastructure;
using Microsoft.Win32;

namespace Common.Adapter
{
    /// <summary>
    ///     Abstract away Microsoft.Win32.IRegistryKey.
    /// </summary>
    [NoIocRegistrationRequired]
    public interface IRegistryKey : IDisposable
    {
        /// <summary>
        ///     Opens a new registry key that represents the requested key on the local machine
        ///     with the specified view.
        /// </summary>
        /// <param name="localMachine">The key to open.</param>
        /// <param name="registryView"></param>
        /// <returns></returns>
        IRegistryKey OpenBaseKey(RegistryHive localMachine, RegistryView registryView);

        /// <summary>
        ///     Retrieves a subkey as read-only.
        /// </summary>
        /// <param name="name">Name or path of subkey to open.</param>
        /// <returns>The subkey requested, or null if the operation failed.</returns>
        IRegistryKey OpenSubKey(string name);

        /// <summary>
        ///     Retrieves a subkey.
        /// </summary>
        /// <param name="name">Name or path of subkey to open.</param>
        /// <param name="writable">Set to true if you need to write to the key.</param>
        /// <returns>The subkey requested, or null if the operation failed.</returns>
        IRegistryKey OpenSubKey(string name, bool writable);

        /// <summary>
        /// Deletes the specified subkey and any child subkeys recursively.
        /// </summary>
        /// <param name="subKey">The subkey path.</param>
        void DeleteSubKeyTree(string subKey);

        /// <summary>
        /// Deletes the specified subkey and any child subkeys recursively.
        /// </summary>
        /// <param name="subKey">The subkey path.</param>
        /// <param name="throwOnMissingSubKey">Indicates whether an exception should be thrown if the specified subkey cannot be found.</param>
        void DeleteSubKeyTree(string subKey, bool throwOnMissingSubKey);

        /// <summary>
        ///     Creates a new subkey, or opens an existing subkey for write access.
        /// </summary>
        /// <param name="subKey">The name or path of the subkey to create or open.</param>
        /// <returns>The newly created subkey, or null if the operation failed.</returns>
        IRegistryKey CreateSubKey(string subKey);

        /// <summary>
        ///     Retrieves an array of strings that contains all the value names associated with this key.
        /// </summary>
        /// <returns>
        ///     An array of strings that contains the value names for the current key,
        ///     or an empty array if there are no values.
        /// </returns>
        string[] GetValueNames();

        /// <summary>
        ///     Retrieves the specified value.
        /// </summary>
        /// <param name="name">
        ///     Name of the value to retrieve. This string is not case-sensitive. If the registry
        ///     key is opened with read-only permission, values can be up to 16,383 characters
        ///     in length. If the registry key is opened with read/write permission, values
        ///     can only be up to 255 characters in length.
        /// </param>
        /// <returns>The value associated with name, or null if name is not found.</returns>
        object GetValue(string name);

        RegistryValueKind GetValueKind(string name);

        /// <summary>
        ///     Sets the specified value.
        /// </summary>
        /// <param name="name">
        ///     Name of the value to retrieve. This string is not case-sensitive. If the registry
        ///     key is opened with read-only permission, values can be up to 16,383 characters
        ///     in length. If the registry key is opened with read/write permission, values
        ///     can only be up to 255 characters in length.
        /// </param>
        /// <param name="value">The data to be stored.</param>
        void SetValue(string name, object value);

        /// <summary>
        ///     Sets the specified Value to the specified data, opening or creating the key if
        ///     necessary, and using the specified RegistryValueKind. If the registry key is
        ///     opened with read-only permission, values can be up to 16,383 characters in
        ///     length. If the registry key is opened with read/write permission, values can
        ///     only be up to 255 characters in length.
        /// </summary>
        /// <param name="name">Name of the value to retrieve.</param>
        /// <param name="value">The data to be stored.</param>
        /// <param name="valueKind">
        ///     The RegistryValueKind representing the format to be used when storing the data.
        ///     This will determine how the data is stored but will not verify whether the
        ///     data is formatted correctly
        /// </param>
        void SetValue(string name, object value, RegistryValueKind valueKind);

        /// <summary>
        ///     Retrieves an array of strings that contains all the subkey names.
        /// </summary>
        /// <returns>
        ///     An array of strings that contains the names of the subkeys for the current
        ///     key, or an empty array if there are no subkeys.
        /// </returns>
        string[] GetSubKeyNames();

        /// <summary>
        ///     Deletes the specified value from this key.
        /// </summary>
        /// <param name="name">
        ///     Name of the value to retrieve. This string is not case-sensitive. If the registry
        ///     key is opened with read-only permission, values can be up to 16,383 characters
        ///     in length. If the registry key is opened with read/write permission, values
        ///     can only be up to 255 characters in length.
        /// </param>
        /// <param name="throwOnMissingValue">
        ///     true to throw an exception if name does not exist; false to silently return
        ///     without throwing if a value name does not exist
        /// </param>
        void DeleteValue(string name, bool throwOnMissingValue);
    }
}
