/*
 * Encrypts single strings and decrypts whole User records for the WebDAV migration. Each value
 * passes through an encoding step, the hash encryption service, and a second encoding step. Null
 * or empty input maps to an empty string. DecryptUser works on a clone of the record and decrypts
 * nine of its string fields. Decryption failures are wrapped in AppCredentialCorruptionException;
 * encryption failures are not.
 */
using Common.DB.Encryption;
using Common.Services.AppCredentialCorruptionHandler;
using Common.Services.HashEncryptionService;
using System.Security.Cryptography;

namespace App.Core.Migrations.AddWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep
{
    public class UserEncryptionCopy : IUserEncryptionCopy
    {
        private readonly IHashEncryptionService _hashEncryptionService;
        private readonly IUserEncryptionEncoding _userEncryptionEncoding;

        public UserEncryptionCopy(IHashEncryptionService hashEncryptionService, IUserEncryptionEncoding userEncryptionEncoding)
        {
            _hashEncryptionService = hashEncryptionService;
            _userEncryptionEncoding = userEncryptionEncoding;
        }

        public string EncryptValue(string value)
        {
            return EncryptValueInternal(value);
        }

        private string DecryptValueInternal(string value)
        {
            try
            {
                // Empty input short-circuits before decoding, so null fields come back as empty
                // strings, never null.
                if (string.IsNullOrEmpty(value))
                    return string.Empty;
                var keyBytes = _userEncryptionEncoding.DecodeBeforeDecryption(value);
                var result = _hashEncryptionService.Decrypt(keyBytes);
                return _userEncryptionEncoding.EncodeAfterDecryption(result);
            }
            catch (CryptographicException ex)
            {
                // Both CryptographicException and FormatException become the same corruption
                // exception, so callers handle a single type for a bad stored value.
                throw new AppCredentialCorruptionException(ex);
            }
            catch (FormatException ex)
            {
                throw new AppCredentialCorruptionException(ex);
            }
        }

        private string EncryptValueInternal(string value)
        {
            // There is no try/catch here, so encoding or encryption errors propagate unchanged.
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            var keyBytes = _userEncryptionEncoding.DecodeBeforeEncryption(value);
            var result = _hashEncryptionService.Encrypt(keyBytes);
            return _userEncryptionEncoding.EncodeAfterEncryption(result);
        }

        public User DecryptUser(User user)
        {
            // A null user gives a fresh User whose strings are all null, so every decrypted field
            // comes out empty.
            if (user is null)
                user = new User();
            else
            {
                // Decrypting a clone leaves the caller's record with its encrypted values intact.
                user = user.Clone();
            }

            user.Account = DecryptValueInternal(user.Account);
            user.RefreshToken = DecryptValueInternal(user.RefreshToken);
            user.AccessToken = DecryptValueInternal(user.AccessToken);
            user.Alias = DecryptValueInternal(user.Alias);
            user.Home = DecryptValueInternal(user.Home);
            user.HomeId = DecryptValueInternal(user.HomeId);
            user.UserKeyPassword = DecryptValueInternal(user.UserKeyPassword);
            user.Description = DecryptValueInternal(user.Description);
            // SyncFolderPath and the flags are copied unchanged; only these nine strings are
            // decrypted.
            user.Email = DecryptValueInternal(user.Email);

            return user;
        }
    }
}
