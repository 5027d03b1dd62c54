/*
 * Encrypts and decrypts byte arrays in one pass. Each call creates a new derive-bytes source, gets
 * a cipher keyed from it through the algorithm factory, and runs the whole input through one
 * transform. Encrypt and Decrypt build their key material through the same two factories, so
 * Decrypt reverses Encrypt as long as the password and salt have not changed in between.
 */
using System.Security.Cryptography;

namespace Common.Services.HashEncryptionService
{
    /// <summary>
    /// Derives the key material afresh for each call, so a changed password or salt takes effect
    /// on the next call.
    /// </summary>
    public class HashEncryptionService : IHashEncryptionService
    {
        private readonly IHashEncryptionDeriveBytesFactory _deriveBytesFactory;
        private readonly IHashEncryptionAlgorithmFactory _algorithmFactory;

        public HashEncryptionService(IHashEncryptionDeriveBytesFactory deriveBytesFactory, IHashEncryptionAlgorithmFactory algorithmFactory)
        {
            _deriveBytesFactory = deriveBytesFactory;
            _algorithmFactory = algorithmFactory;
        }

        public byte[] Encrypt(byte[] dataToEncrypt)
        {
            using var deriveBytes = _deriveBytesFactory.Create();
            // The algorithm reads its key and IV from deriveBytes, so deriveBytes must exist
            // first. All three usings are disposed in reverse order when the method returns or
            // throws.
            using var algorithm = _algorithmFactory.Create(deriveBytes);
            using var encryptor = algorithm.CreateEncryptor();
            return Transform(encryptor, dataToEncrypt);
        }

        public byte[] Decrypt(byte[] dataToDecrypt)
        {
            using var deriveBytes = _deriveBytesFactory.Create();
            using var algorithm = _algorithmFactory.Create(deriveBytes);
            using var decryptor = algorithm.CreateDecryptor();
            return Transform(decryptor, dataToDecrypt);
        }

        /// <summary>
        /// The whole array goes through TransformFinalBlock at once, so the input must fit in
        /// memory. With the AES factory's default PKCS7 padding, an empty input still encrypts to
        /// one 16-byte block.
        /// </summary>
        private static byte[] Transform(ICryptoTransform transform, byte[] data) => transform.TransformFinalBlock(data, 0, data.Length);
    }
}
