using Common.AppCredentialManagement;

namespace Common.Services.HashEncryptionService
{
    /// <summary>
    /// AES-256 key and 128-bit IV derived with 10,000 iterations from the user database password
    /// and salt kept in the credential store. Both are unprotected on every read, not cached.
    /// </summary>
    public class HashEncryptionConfig : IHashEncryptionAlgorithmConfig, IHashEncryptionDeriveBytesConfig
    {
        private readonly IAppCredentials _appCredentials;
        private readonly IAppSecretProtector _appSecretProtector;

        public HashEncryptionConfig(IAppCredentials appCredentials, IAppSecretProtector appSecretProtector)
        {
            _appCredentials = appCredentials;
            _appSecretProtector = appSecretProtector;
        }

        public int KeyCb { get; } = 32;
        public int IvCb { get; } = 16;
        public int Iterations { get; } = 10_000;
        public byte[] Password => _appSecretProtector.Unprotect(_appCredentials.UserDbPassword);
        public byte[] Salt => _appSecretProtector.Unprotect(_appCredentials.UserDbSalt);
    }
}
