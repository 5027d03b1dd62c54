/*
 * Decrypts the stored fields of a User record and returns the result. DecryptUser takes the object
 * returned by Clone, or a new User when given null, and passes nine string fields through
 * DecryptValueInternal. That helper runs three steps for each non-empty value: it decodes the
 * value, decrypts it with the hash encryption service, and re-encodes the output. Null or empty
 * fields come back as empty strings. Cryptographic and format errors are rethrown as
 * AppCredentialCorruptionException, so callers deal with one exception type for unreadable
 * credentials.
 */
using System;
using Common.DB.Models;
using System.Security.Cryptography;
using Common.DB.Encryption;
using Common.Services.AppCredentialCorruptionHandler;
using Common.Services.HashEncryptionService;

namespace App.Core.Migrations.PrefixLuidWithDriveLetterMigrationStep
{
    public class UserEncryption : IUserEncryption
    {
        private readonly IHashEncryptionService _hashEncryptionService;
        private readonly IUserEncryptionEncoding _userEncryptionEncoding;

        public UserEncryption(IHashEncryptionService hashEncryptionService, IUserEncryptionEncoding userEncryptionEncoding)
        {
            _hashEncryptionService = hashEncryptionService;
            _userEncryptionEncoding = userEncryptionEncoding;
        }
        
        public User DecryptUser(User user)
        {
            // A null argument is replaced with a new User instead of being rejected.
            if (user == null)
            {
                user = new User();
            }
            
            // The decrypted values are written onto the object returned by Clone, not onto the
            // argument.
            user = user.Clone();
            user.Account = DecryptValueInternal(user.Account);
            user.RefreshToken = DecryptValueInternal(user.RefreshToken);
            user.AccessToken = DecryptValueInternal(user.AccessToken);
            user.Alias = DecryptValueInternal(user.Alias);
            user.Home = DecryptValueInternal(user.Home);
            user.HomeId = DecryptValueInternal(user.HomeId);
            user.UserKeyPassword = DecryptValueInternal(user.UserKeyPassword);
            user.Description = DecryptValueInternal(user.Description);
            user.Email = DecryptValueInternal(user.Email);
            
            return user;
        } 
        
        private string DecryptValueInternal(string value)
        {
            try
            {
                // Empty and null values return early, so the decoder and decrypter never see them.
                if (string.IsNullOrEmpty(value))
                {
                    return string.Empty;
                }
            
                var decodedValue = _userEncryptionEncoding.DecodeBeforeDecryption(value);
                var decryptedValue = _hashEncryptionService.Decrypt(decodedValue);
                return _userEncryptionEncoding.EncodeAfterDecryption(decryptedValue);
            }
            catch (CryptographicException cryptographicException)
            {
                // Both catch blocks wrap the original exception in
                // AppCredentialCorruptionException. Any other exception type propagates unchanged.
                throw new AppCredentialCorruptionException(cryptographicException);
            }
            catch (FormatException formatException)
            {
                throw new AppCredentialCorruptionException(formatException);
            }
        }
    }
}
