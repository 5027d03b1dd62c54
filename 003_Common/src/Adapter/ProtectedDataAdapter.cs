/*
 * Each method uses OperatingSystem.IsWindows to choose, per call, between the framework's
 * ProtectedData and WindowsHost.ProtectedData, passing identical arguments. The scope is cast from
 * the project's own DataProtectionScope to the framework enum, so the two must share numeric
 * values.
 */
using System.Security.Cryptography;

namespace Common.Adapter;

// Calls the Windows Data Protection API (DPAPI); on other systems the Windows host stand-in
// (stubs/WindowsHost) does its work.
public class ProtectedDataAdapter : IProtectedData
{
    public byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope) =>
        OperatingSystem.IsWindows()
            ? ProtectedData.Protect(userData, optionalEntropy, (System.Security.Cryptography.DataProtectionScope)scope)
            : WindowsHost.ProtectedData.Protect(userData, optionalEntropy, (System.Security.Cryptography.DataProtectionScope)scope);

    /// <summary>
    /// Unprotecting needs the same entropy and scope that were used to protect.
    /// </summary>
    public byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope) =>
        OperatingSystem.IsWindows()
            ? ProtectedData.Unprotect(encryptedData, optionalEntropy, (System.Security.Cryptography.DataProtectionScope)scope)
            : WindowsHost.ProtectedData.Unprotect(encryptedData, optionalEntropy, (System.Security.Cryptography.DataProtectionScope)scope);
}
