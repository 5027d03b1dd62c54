/*
 * Hands out three values for folder encryption by delegating to injected services, keeping no
 * state of its own. It returns a random directory name, encrypts a content key with the current
 * user key together with the plain and random names, and builds a key name from the current user's
 * account.
 */
using Autofac;
using Common.UserManagement;
using Crypt;

namespace Core.Crypt
{
    public class ContainerEncryptor : IContainerEncryptor
    {
        private readonly IContainerNameGenerator _containerNameGenerator;
        private readonly IContainerKeyEncryptor _containerKeyEncryptor;
        private readonly IUserCache _userCache;
        private readonly IContainerKeyNameGenerator _containerKeyNameGenerator;
        private readonly IUserKeyManager _userKeyManager;

        public ContainerEncryptor(IContainerNameGenerator containerNameGenerator, IContainerKeyEncryptor containerKeyEncryptor, IUserCache userCache, IContainerKeyNameGenerator containerKeyNameGenerator, IUserKeyManager userKeyManager)
        {
            _containerNameGenerator = containerNameGenerator;
            _containerKeyEncryptor = containerKeyEncryptor;
            _userCache = userCache;
            _containerKeyNameGenerator = containerKeyNameGenerator;
            _userKeyManager = userKeyManager;
        }

        public string GetRandomizedName()
        {
            return _containerNameGenerator.GetRandomDirectoryName();
        }

        public byte[] EncryptContainerKey(ContentKey containerKey, string plainName, string randomName)
        {
            // The user key is fetched from the key manager on every call, so each encryption uses
            // the key the manager holds at that moment.
            var userKey = _userKeyManager.UserKey;
            return _containerKeyEncryptor.Encrypt(userKey, containerKey, plainName, randomName);
        }

        public string GetContainerKeyName()
        {
            // The current user is looked up in the cache on each call rather than kept in a field,
            // so a change of user is reflected in the next name.
            var account = _userCache.GetCurrentUser().Account;
            return _containerKeyNameGenerator.GetContainerKeyName(account);
        }
    }
}
