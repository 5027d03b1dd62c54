/*
 * Encrypts and decrypts user fields with the older scheme by running each value through an
 * encoding step, the hash encryption service, and a second encoding step. EncryptUser and
 * DecryptUser apply this to the eight fields listed in the summary on the result of Clone. Every
 * other field, AccessToken among them, is left as it was. The user database migration relies on
 * DecryptUser to read rows written with this scheme.
 */
using Common.DB.Models;
using Common.DB.Encryption;
using Common.Extensions;
using Common.Services.HashEncryptionService;

namespace App.Core.Migrations.UserDbEncryptionMigrationStep.Default
{
    /// <summary>
    /// Not encrypted: HasBackupAllowed, HasBackupEnabled, IsAdmin, IsOwner, IsSelectiveSyncActive, IsTeamFolderSyncEnabled, UserId
    ///
    /// Encrypted: Account, RefreshToken, Alias, Home, HomeId, UserKeyPassword, Description, Email
    /// </summary>
    public class DefaultOldUserEncryptionWithoutAccessToken : IUserEncryption
    {
        private readonly IHashEncryptionService _hashEncryptionService;
        private readonly IUserEncryptionEncoding _userEncryptionEncoding;

        public DefaultOldUserEncryptionWithoutAccessToken(
            IHashEncryptionService hashEncryptionService,
            IUserEncryptionEncoding userEncryptionEncoding)
        {
            _hashEncryptionService = hashEncryptionService;
            _userEncryptionEncoding = userEncryptionEncoding;
        }

        /// <summary>
        /// EncryptValue and DecryptValue are thin public entry points over the same internal
        /// routines the user-level methods use.
        /// </summary>
        public string EncryptValue(string value)
        {
            return EncryptValueInternal(value);
        }

        private string EncryptValueInternal(string value)
        {
            // Null and empty both come back as empty, so a null field becomes an empty string in
            // either direction and the service never receives empty input.
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            var valueInBytes = _userEncryptionEncoding.DecodeBeforeEncryption(value);
            var encryptedValueInBytes = _hashEncryptionService.Encrypt(valueInBytes);
            return _userEncryptionEncoding.EncodeAfterEncryption(encryptedValueInBytes);
        }

        public string DecryptValue(string value)
        {
            return DecryptValueInternal(value);
        }

        private string DecryptValueInternal(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            // Mirror of encryption: decode the stored text to bytes, decrypt, then turn the plain
            // bytes back into a string; the injected IUserEncryptionEncoding decides the
            // encodings.
            var valueInBytes = _userEncryptionEncoding.DecodeBeforeDecryption(value);
            var decryptedValueInBytes = _hashEncryptionService.Decrypt(valueInBytes);
            return _userEncryptionEncoding.EncodeAfterDecryption(decryptedValueInBytes);
        }

        public User EncryptUser(User user)
        {
            // Fields are set on the object returned by Clone rather than on the argument, and that
            // object is what gets returned.
            user = user.Clone();

            user.Account = EncryptValueInternal(user.Account);
            user.RefreshToken = EncryptValueInternal(user.RefreshToken);
            user.Alias = EncryptValueInternal(user.Alias);
            user.Home = EncryptValueInternal(user.Home);
            user.HomeId = EncryptValueInternal(user.HomeId);
            user.UserKeyPassword = EncryptValueInternal(user.UserKeyPassword);
            user.Description = EncryptValueInternal(user.Description);
            user.Email = EncryptValueInternal(user.Email);

            return user;
        }

        public User DecryptUser(User user)
        {
            user = user.Clone();

            user.Account = DecryptValueInternal(user.Account);
            user.RefreshToken = DecryptValueInternal(user.RefreshToken);
            user.Alias = DecryptValueInternal(user.Alias);
            user.Home = DecryptValueInternal(user.Home);
            user.HomeId = DecryptValueInternal(user.HomeId);
            user.UserKeyPassword = DecryptValueInternal(user.UserKeyPassword);
            user.Description = DecryptValueInternal(user.Description);
            user.Email = DecryptValueInternal(user.Email);

            return user;
        }
    }
}
