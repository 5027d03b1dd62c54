using System;
using System.Security.Cryptography;
using Common.DB.Models;
using Common.Services.AppCredentialCorruptionHandler;
using Common.Services.HashEncryptionService;

namespace Common.DB.Encryption
{
    /// <summary>
    /// Encrypts the user's string fields: Account, RefreshToken, AccessToken, Alias, Home, HomeId,
    /// UserKeyPassword, Description and Email. The flags and Id stay plain. Null and empty both
    /// become empty. A value that does not decrypt raises AppCredentialCorruptionException.
    /// </summary>
    public class UserEncryption : IUserEncryption
    {
        private readonly IHashEncryptionService _hashEncryptionService;
        private readonly IUserEncryptionEncoding _userEncryptionEncoding;

        public UserEncryption(IHashEncryptionService hashEncryptionService, IUserEncryptionEncoding userEncryptionEncoding)
        {
            _hashEncryptionService = hashEncryptionService;
            _userEncryptionEncoding = userEncryptionEncoding;
        }

        public string EncryptValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            var encrypted = _hashEncryptionService.Encrypt(_userEncryptionEncoding.DecodeBeforeEncryption(value));
            return _userEncryptionEncoding.EncodeAfterEncryption(encrypted);
        }

        public string DecryptValue(string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value))
                {
                    return string.Empty;
                }

                var decrypted = _hashEncryptionService.Decrypt(_userEncryptionEncoding.DecodeBeforeDecryption(value));
                return _userEncryptionEncoding.EncodeAfterDecryption(decrypted);
            }
            catch (CryptographicException cryptographicException)
            {
                throw new AppCredentialCorruptionException(cryptographicException);
            }
            catch (FormatException formatException)
            {
                throw new AppCredentialCorruptionException(formatException);
            }
        }

        /// <summary>
        /// Works on a clone, so the caller's user keeps its values.
        /// </summary>
        public User EncryptUser(User user) => Apply(user, EncryptValue);

        /// <summary>
        /// A null user decrypts to an empty one, so callers always get an object back.
        /// </summary>
        public User DecryptUser(User user) => Apply(user ?? new User(), DecryptValue);

        private static User Apply(User user, Func<string, string> transform)
        {
            user = user.Clone();
            user.Account = transform(user.Account);
            user.RefreshToken = transform(user.RefreshToken);
            user.AccessToken = transform(user.AccessToken);
            user.Alias = transform(user.Alias);
            user.Home = transform(user.Home);
            user.HomeId = transform(user.HomeId);
            user.UserKeyPassword = transform(user.UserKeyPassword);
            user.Description = transform(user.Description);
            user.Email = transform(user.Email);
            return user;
        }
    }
}
