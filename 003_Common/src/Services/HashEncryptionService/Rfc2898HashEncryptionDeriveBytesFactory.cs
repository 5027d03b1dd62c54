/*
 * Builds a new PBKDF2 (Rfc2898DeriveBytes) instance on each call, from the configured password,
 * salt and iteration count, and wraps it in DeriveBytesAdapter. Callers therefore never share one
 * instance's stateful byte output.
 */
using Common.Services.HashEncryption;
using Common.Services.HashEncryptionService;
using System.Security.Cryptography;

namespace Common.Services.HashEncryptionService
{
    public class Rfc2898HashEncryptionDeriveBytesFactory : IHashEncryptionDeriveBytesFactory
    {
        private readonly IHashEncryptionDeriveBytesConfig _config;

        public Rfc2898HashEncryptionDeriveBytesFactory(IHashEncryptionDeriveBytesConfig config)
        {
            _config = config;
        }

        public IDeriveBytes Create()
        {
            return new DeriveBytesAdapter(new Rfc2898DeriveBytes(_config.Password, _config.Salt, _config.Iterations));
        }
    }
}
