/*
 * Changes two key checks of the local-key rule so that a failed decryption returns false and sets
 * the result's error-list visibility to the data store's IsMainSync. The factory creates this rule
 * only when IsMainSync is false, so on that path these failures are hidden from the error list.
 */
using Common.DB.Models;
using Core.Crypt;
using Core.Services;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.Services;

namespace MultifolderFeature.Sync.Validation;

public class HasValidLocalKeyMultifolderValidationRule : HasValidLocalKeyValidationRule
{
    public HasValidLocalKeyMultifolderValidationRule(IReadonlyLocalMember localMember, IContentKeyDecryptorService contentKeyDecryptorService, ICryptMemberAnalyzer cryptMemberAnalyzer, IContainerKeyEncryptor containerKeyEncryptor, IUserKeyManager userKeyManager, ISyncDataStore syncDataStore ) : base(localMember, contentKeyDecryptorService, cryptMemberAnalyzer, containerKeyEncryptor, userKeyManager, syncDataStore)
    {
    }

    protected override bool CanDecryptContainerKey(IReadonlyLocalMember container, IReadonlyLocalMember containerKey, ValidationMemberResult result)
    {
        try
        {
            // Success only means Decrypt did not throw; the decrypted value is not kept.
            ContainerKeyEncryptor.Decrypt(UserKeyManager.UserKey, containerKey.EncryptedBytes, container.EncryptedName);
            return true;
        }
        catch (CryptException)
        {
            // Only a CryptException is handled here; any other exception goes to the caller.
            result.ShouldShowInErrorList = SyncDataStore.IsMainSync;
            return false;
        }
    }

    protected override bool FileOrFolderHasValidKey(IReadonlyLocalMember localMember, ValidationMemberResult result)
    {
        try
        {
            // The member's key is decrypted recursively, so a failure anywhere along that chain
            // lands in the catch below.
            ContentKeyDecryptorService.DecryptMemberKeyRecursively(localMember);
            return true;
        }
        catch
        {
            result.ShouldShowInErrorList = SyncDataStore.IsMainSync;
            return false;
        }
    }
}
