/*
 * Builds the AES cipher that HashEncryptionService runs. A new Aes instance takes its key and IV
 * from the given derive-bytes source, with the sizes set in the config. It is wrapped so callers
 * see only an encryptor, a decryptor and Dispose.
 */
using System.Security.Cryptography;

namespace Common.Services.HashEncryptionService
{
    public class AesManagedHashEncryptionAlgorithmFactory : IHashEncryptionAlgorithmFactory
    {
        private readonly IHashEncryptionAlgorithmConfig _config;

        public AesManagedHashEncryptionAlgorithmFactory(IHashEncryptionAlgorithmConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// AES in CBC mode with PKCS7 padding; the key is taken from deriveBytes first, then the IV.
        /// </summary>
        public IHashEncryptionAlgorithm Create(IDeriveBytes deriveBytes)
        {
            var aes = Aes.Create();
            // The Key setter accepts only valid AES sizes (16, 24 or 32 bytes), so a config KeyCb
            // of any other value throws here before any data is touched.
            aes.Key = deriveBytes.GetBytes(_config.KeyCb);
            aes.IV = deriveBytes.GetBytes(_config.IvCb);
            return new SymmetricAlgorithmAdapter(aes);
        }

        private sealed class SymmetricAlgorithmAdapter : IHashEncryptionAlgorithm
        {
            private readonly SymmetricAlgorithm _algorithm;

            public SymmetricAlgorithmAdapter(SymmetricAlgorithm algorithm)
            {
                _algorithm = algorithm;
            }

            public ICryptoTransform CreateEncryptor() => _algorithm.CreateEncryptor();

            public ICryptoTransform CreateDecryptor() => _algorithm.CreateDecryptor();

            /// <summary>
            /// Disposing the adapter disposes the wrapped Aes, so the using in
            /// HashEncryptionService releases the cipher and its key.
            /// </summary>
            public void Dispose() => _algorithm.Dispose();
        }
    }
}
