using System.Security.Cryptography;

namespace Common.Adapter;

// Calls the Windows Data Protection API (DPAPI); on other systems ProtectedData throws
// PlatformNotSupportedException.
public class ProtectedDataAdapter : IProtectedData
{
    public byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope) =>
        ProtectedData.Protect(userData, optionalEntropy, (System.Security.Cryptography.DataProtectionScope)scope);

    public byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope) =>
        ProtectedData.Unprotect(encryptedData, optionalEntropy, (System.Security.Cryptography.DataProtectionScope)scope);
}
