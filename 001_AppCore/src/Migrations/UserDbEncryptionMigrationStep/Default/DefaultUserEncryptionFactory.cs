/*
 * Builds the two user encryptors the database encryption migration needs. Both follow the same
 * chain: one config serves as derive-bytes config and algorithm config, feeding an Rfc2898
 * derivation factory and an AES factory. Those factories feed HashEncryptionService, and Base64
 * encoding wraps the result. The old variant uses fixed password and salt with
 * DefaultOldUserEncryptionWithoutAccessToken; the new one reads them from protected app
 * credentials and uses UserEncryption.
 */
using Common.AppCredentialManagement;
using Common.DB.Encryption;
using Common.Services.HashEncryptionService;

namespace App.Core.Migrations.UserDbEncryptionMigrationStep.Default
{
    public static class DefaultUserEncryptionFactory
    {
        public static IUserEncryption CreateOldUserEncryption()
        {
            var hashEncryptionConfig = new DefaultOldHashEncryptionConfig();
            var hashEncryptionDeriveBytesFactory = new Rfc2898HashEncryptionDeriveBytesFactory(hashEncryptionConfig);
            var hashEncryptionAlgorithmFactory = new AesManagedHashEncryptionAlgorithmFactory(hashEncryptionConfig);
            var hashEncryptionService = new HashEncryptionService(hashEncryptionDeriveBytesFactory, hashEncryptionAlgorithmFactory);
            var userEncryptionEncoding = new Base64UserEncryptionEncoding();
            return new DefaultOldUserEncryptionWithoutAccessToken(hashEncryptionService, userEncryptionEncoding);
        }

        /// <summary>
        /// Password and salt are not unprotected here; the config does that whenever its properties
        /// are read.
        /// </summary>
        public static IUserEncryption CreateNewUserEncryption(IAppCredentials appCredentials, IAppSecretProtector appSecretProtector)
        {
            var hashEncryptionConfig = new DefaultNewHashEncryptionConfig(appCredentials, appSecretProtector);
            var hashEncryptionDeriveBytesFactory = new Rfc2898HashEncryptionDeriveBytesFactory(hashEncryptionConfig);
            var hashEncryptionAlgorithmFactory = new AesManagedHashEncryptionAlgorithmFactory(hashEncryptionConfig);
            var hashEncryptionService = new HashEncryptionService(hashEncryptionDeriveBytesFactory, hashEncryptionAlgorithmFactory);
            var userEncryptionEncoding = new Base64UserEncryptionEncoding();
            return new UserEncryption(hashEncryptionService, userEncryptionEncoding);
        }
    }
}
