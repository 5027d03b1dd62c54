// Stands in for the Windows Data Protection API (crypt32 CryptProtectData/CryptUnprotectData):
// data sealed with AES-GCM under a random key of the user (or of the machine) made on first use and
// kept in the host's data folder, the optional entropy bound to it. Wrong entropy, another key or
// altered data are refused with a CryptographicException, as DPAPI refuses them.
using System.Security.Cryptography;

namespace WindowsHost;

public static class ProtectedData
{
    private const int NonceSize = 12;
    private const int TagSize = 16;

    public static byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
    {
        ArgumentNullException.ThrowIfNull(userData);
        var result = new byte[NonceSize + TagSize + userData.Length];
        var nonce = result.AsSpan(0, NonceSize);
        RandomNumberGenerator.Fill(nonce);
        using var aes = new AesGcm(Key(scope), TagSize);
        aes.Encrypt(nonce, userData, result.AsSpan(NonceSize + TagSize), result.AsSpan(NonceSize, TagSize), optionalEntropy ?? []);
        return result;
    }

    public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
    {
        ArgumentNullException.ThrowIfNull(encryptedData);
        if (encryptedData.Length < NonceSize + TagSize)
        {
            throw new CryptographicException("The data is invalid.");
        }
        var result = new byte[encryptedData.Length - NonceSize - TagSize];
        using var aes = new AesGcm(Key(scope), TagSize);
        aes.Decrypt(encryptedData.AsSpan(0, NonceSize), encryptedData.AsSpan(NonceSize + TagSize), encryptedData.AsSpan(NonceSize, TagSize), result, optionalEntropy ?? []);
        return result;
    }

    private static byte[] Key(DataProtectionScope scope)
    {
        var path = HostData.PathOf(scope == DataProtectionScope.LocalMachine ? "dpapi-machine.key" : "dpapi-user.key");
        return HostData.Locked(() =>
        {
            if (!File.Exists(path))
            {
                HostData.Write(Path.GetFileName(path), RandomNumberGenerator.GetBytes(32));
            }
            return HostData.Read<byte[]>(Path.GetFileName(path));
        });
    }
}
