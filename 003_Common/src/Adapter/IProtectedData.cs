using System;
using System.Security.Cryptography;

namespace Common.Adapter
{
    /// <summary>
    /// Mimic the System.Security.Cryptography.Protecteddata static class. Needed for Moq to be able to Verify that a ProtectedData method was called.
    /// </summary>
    public interface IProtectedData
    {
        /// <summary>
        /// Encrypts the data in a byte array and returns a byte array that contains the encrypted data.
        /// </summary>
        /// <param name="userData">A byte array that contains data to encrypt.</param>
        /// <param name="optionalEntropy">An optional additional byte array used to increase the complexity of the encryption, or null for no additional complexity.</param>
        /// <param name="scope">One of the DataProtectionScope values.</param>
        /// <returns>A byte array representing the encrypted data.</returns>
        byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope);

        /// <summary>
        /// Decrypts the data in a specified byte array and returns a byte array that contains the decrypted data.
        /// </summary>
        /// <param name="encryptedData">A byte array containing data encrypted using the Protect(Byte[], Byte[], DataProtectionScope) method.</param>
        /// <param name="optionalEntropy">The optional additional byte array that was used to encrypt the data, or null if additional complexity was not used to encrypt the data.</param>
        /// <param name="scope">One of the DataProtectionScope values.</param>
        /// <returns>A byte array representing the decrypted data.</returns>
        byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope);
    }
}
