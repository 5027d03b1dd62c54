/*
 * Supplies key and IV sizes, iteration count, password and salt for the newer user database
 * encryption, taking password and salt from stored app credentials.
 */
using Common.AppCredentialManagement;
using Common.Services.HashEncryptionService;

namespace App.Core.Migrations.UserDbEncryptionMigrationStep.Default
{
    public class DefaultNewHashEncryptionConfig : IHashEncryptionAlgorithmConfig, IHashEncryptionDeriveBytesConfig
    {
        private readonly IAppCredentials _appCredentials;
        private readonly IAppSecretProtector _appSecretProtector;

        public int KeyCb { get; } = 32;
        public int IvCb { get; } = 16;
        public int Iterations { get; } = 10_000;

        public DefaultNewHashEncryptionConfig(IAppCredentials appCredentials,
            IAppSecretProtector appSecretProtector)
        {
            _appCredentials = appCredentials;
            _appSecretProtector = appSecretProtector;
        }

        /// <summary>
        /// Both properties unprotect the stored value again on every read rather than caching the
        /// bytes.
        /// </summary>
        public byte[] Password => _appSecretProtector.Unprotect(_appCredentials.UserDbPassword);
        public byte[] Salt => _appSecretProtector.Unprotect(_appCredentials.UserDbSalt);
    }
}
