/*
 * Decides whether the crypt feature is usable. The global feature flag must be on and a user must
 * be logged in. After that, either the account has crypt enabled or a user key is held locally.
 */
using Common.Crypt;
using Core.Crypt;
using Common.UserManagement;

namespace App.Core.Crypt
{
    public class CryptFeatureVerifier : ICryptFeatureVerifier
    {
        private readonly ICryptFeatureFlag _cryptFeatureFlag;
        private readonly IUserKeyManager _userKeyManager;
        private readonly IUserCache _userCache;

        public CryptFeatureVerifier(ICryptFeatureFlag cryptFeatureFlag, IUserKeyManager userKeyManager, IUserCache userCache)
        {
            _cryptFeatureFlag = cryptFeatureFlag;
            _userKeyManager = userKeyManager;
            _userCache = userCache;
        }

        public bool CanUseCryptFeature()
        {
            if (!_cryptFeatureFlag.IsEnabled) return false;

            var user = _userCache.GetCurrentUser();
            if (user == null) return false;

            // With the flag on and a user present, a held user key is enough even if the account's
            // crypt setting is off.
            return user.HasCryptEnabled || _userKeyManager.HasUserKey;
        }
    }
}
