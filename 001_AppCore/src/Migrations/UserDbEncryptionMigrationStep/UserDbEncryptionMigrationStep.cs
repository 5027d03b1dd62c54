/*
 * Re-encrypts every stored user from the old encryption scheme to the new one.
 * UpdateUserDbEncryption loads all users. For each one, MigrateUserEncryption decrypts with the
 * old IUserEncryption and encrypts the result with the new one, and the user is then written back
 * and logged by Id. Any exception stops the loop and makes Execute return FailedCritical. The
 * factory offers overloads that fill in the default database and encryptors.
 */
using Common.Adapter;
using Common.AppCredentialManagement;
using Common.DB.Encryption;
using Common.DB.Models;
using Common.Services.HashEncryptionService;
using Common.Logging;
using System;
using Common.Services;
using App.Core.Migrations.UserDbEncryptionMigrationStep.Default;

namespace App.Core.Migrations.UserDbEncryptionMigrationStep
{
    public class UserDbEncryptionMigrationStep : Services.IMigrationStep
    {
        private readonly ILogger _logger;
        private readonly IUserDb _userDb;
        private readonly IUserEncryption _oldUserEncryption;
        private readonly IUserEncryption _newUserEncryption;

        public UserDbEncryptionMigrationStep(ILogger logger, IUserDb userDb, IUserEncryption oldUserEncryption, IUserEncryption newUserEncryption)
        {
            _logger = logger;
            _userDb = userDb;
            _oldUserEncryption = oldUserEncryption;
            _newUserEncryption = newUserEncryption;
        }

        public Services.MigrationResult Execute()
        {
            try
            {
                UpdateUserDbEncryption();
                return Services.MigrationResult.Success;
            }
            catch (Exception e)
            {
                _logger.Error($"Failed to execute migration step UserDbEncryptionMigrationStep", e);
                return Services.MigrationResult.FailedCritical;
            }
        }

        private void UpdateUserDbEncryption()
        {
            // Users are updated one at a time with no surrounding transaction, so if a later user
            // fails, those already written stay re-encrypted.
            foreach (User user in _userDb.FindAll())
            {
                User migratedUser = MigrateUserEncryption(user);
                _userDb.Update(migratedUser);
                _logger.Info($"Updated user {migratedUser.Id}");
            }
        }

        private User MigrateUserEncryption(User user)
        {
            // Decryption must come first: the new encryptor expects plain values, so an Account
            // stored as old ciphertext is turned back into plain text before being encrypted with
            // the new key.
            var decryptedUser = _oldUserEncryption.DecryptUser(user);
            return _newUserEncryption.EncryptUser(decryptedUser);
        }
    }

    public static class UserDbEncryptionMigrationStepFactory
    {
        public static Services.IMigrationStep Create(ILogger logger, IUserDb userDb, IUserEncryption oldUserEncryption, IUserEncryption newUserEncryption)
        {
            return new UserDbEncryptionMigrationStep(logger, userDb, oldUserEncryption, newUserEncryption);
        }

        public static Services.IMigrationStep CreateDefault(ILogger logger, IUserDb userDb, IAppCredentials appCredentials, IAppSecretProtector appSecretProtector)
        {
            IUserEncryption oldUserEncryption = DefaultUserEncryptionFactory.CreateOldUserEncryption();
            IUserEncryption newUserEncryption = DefaultUserEncryptionFactory.CreateNewUserEncryption(appCredentials, appSecretProtector);
            return Create(logger, userDb, oldUserEncryption, newUserEncryption);
        }

        /// <summary>
        /// Outermost overload: wraps the path provider in DefaultUserDb, then defers to the
        /// overload that builds the default old and new encryptors.
        /// </summary>
        public static Services.IMigrationStep CreateDefault(ILogger logger, IUserDbPathProvider userDbPathProvider, IAppCredentials appCredentials, IAppSecretProtector appSecretProtector)
        {
            var userDb = DefaultUserDb.Create(userDbPathProvider);
            return CreateDefault(logger, userDb, appCredentials, appSecretProtector);
        }
    }
}
