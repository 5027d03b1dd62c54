/*
 * Decides whether a local member's key is usable and adds CryptError if it is not. A member with a
 * null Pid passes without any key check. Any other member needs a KeyId that resolves to a stored
 * local member. A container then passes if its subscription is Checked, or if its container key
 * decrypts with the user key and the container's EncryptedName. A file or folder passes if its key
 * chain decrypts recursively. Both decryption checks are protected virtual, so subclasses can
 * replace them.
 */
using Common.DB.Models;
using Common.Enumerations;
using Core.Crypt;
using Core.Services;
using Crypt;
using IContainerKeyEncryptor = Crypt.IContainerKeyEncryptor;

namespace Sync.Services
{
    public class HasValidLocalKeyValidationRule : IValidationRule
    {
        protected readonly IContainerKeyEncryptor ContainerKeyEncryptor;
        protected readonly Sync.Crypt.IContentKeyDecryptorService ContentKeyDecryptorService;
        protected readonly Persistence.ISyncDataStore SyncDataStore;
        protected readonly IUserKeyManager UserKeyManager;
        private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
        private readonly IReadonlyLocalMember _localMember;

        public HasValidLocalKeyValidationRule(IReadonlyLocalMember localMember, Sync.Crypt.IContentKeyDecryptorService contentKeyDecryptorService,
            ICryptMemberAnalyzer cryptMemberAnalyzer, IContainerKeyEncryptor containerKeyEncryptor,
            IUserKeyManager userKeyManager, Persistence.ISyncDataStore syncDataStore)
        {
            _localMember = localMember;
            ContentKeyDecryptorService = contentKeyDecryptorService;
            _cryptMemberAnalyzer = cryptMemberAnalyzer;
            ContainerKeyEncryptor = containerKeyEncryptor;
            UserKeyManager = userKeyManager;
            SyncDataStore = syncDataStore;
        }

        public ValidationMemberResult Validate()
        {
            var validationMemberResult = new ValidationMemberResult();

            if (!MemberHasValidKey(validationMemberResult))
            {
                validationMemberResult.AddValidationError(OperationExecutionError.CryptError);
            }

            return validationMemberResult;
        }

        private bool MemberHasValidKey(ValidationMemberResult result)
        {
            // IsNotL2RCreation is true when Pid is set, so a member with no Pid passes here, and
            // one with a Pid must have a valid local key.
            return !IsNotL2RCreation() || LocalMemberHasValidKey(result);
        }

        private bool IsNotL2RCreation()
        {
            return _localMember.Pid != null;
        }

        private bool LocalMemberHasValidKey(ValidationMemberResult result)
        {
            if (_localMember.KeyId == null)
            {
                return false;
            }

            // The cast cannot fail after the null check above; for example, KeyId 42 looks up the
            // local member with id 42.
            var key = FindKey((long) _localMember.KeyId);

            if (key == null)
            {
                return false;
            }

            return _cryptMemberAnalyzer.IsContainer(_localMember)
                ? ContainerHasValidKey(_localMember, key, result)
                : FileOrFolderHasValidKey(_localMember, result);
        }

        private IReadonlyLocalMember FindKey(long keyId)
        {
            // Existence is checked first, so an absent id yields null, which the caller turns into
            // CryptError.
            if (!SyncDataStore.ContainsByLocalId(keyId))
            {
                return null;
            }

            return SyncDataStore.FindLocalById(keyId);
        }

        private bool ContainerHasValidKey(IReadonlyLocalMember container, IReadonlyLocalMember containerKey,
            ValidationMemberResult result)
        {
            // A Checked subscription short-circuits the ||, so no decryption and no user key are
            // needed for it.
            return container.SubscriptionType == SubscriptionType.Checked ||
                   CanDecryptContainerKey(container, containerKey, result);
        }

        protected virtual bool CanDecryptContainerKey(
            IReadonlyLocalMember container,
            IReadonlyLocalMember containerKey,
            ValidationMemberResult result)
        {
            try
            {
                ContainerKeyEncryptor.Decrypt(
                    UserKeyManager.UserKey,
                    containerKey.EncryptedBytes,
                    container.EncryptedName);
                return true;
            }
            catch (CryptException)
            {
                // Only CryptException counts as an invalid key here; any other exception
                // propagates out of Validate.
                return false;
            }
        }

        protected virtual bool FileOrFolderHasValidKey(IReadonlyLocalMember localMember,
            ValidationMemberResult result)
        {
            try
            {
                ContentKeyDecryptorService.DecryptMemberKeyRecursively(localMember);
                return true;
            }
            catch
            {
                // Unlike the container path, every exception from the recursive key decryption is
                // turned into false.
                return false;
            }
        }
    }
}
