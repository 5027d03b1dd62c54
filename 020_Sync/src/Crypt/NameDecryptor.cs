/*
 * Recovers the plain name of an encrypted API member. A container's name is decrypted with the
 * user key and the container's own key file. For any other member, the content key is first worked
 * out by decrypting recursively from the member's parent key, then applied to the name together
 * with the member's overflow file.
 */
using Common.DB.Models;
using Core.Crypt;
using Core.Utils;
using Crypt;

namespace Sync.Crypt;

public class NameDecryptor : INameDecryptor
{
    private readonly IContainerKeyEncryptor _containerKeyEncryptor;
    private readonly IContentKeyDecryptorService _contentKeyDecryptorService;
    private readonly IContentNameEncryptor _contentNameEncryptor;
    private readonly IUserKeyManager _userKeyManager;

    public NameDecryptor(IContentKeyDecryptorService contentKeyDecryptorService,
        IContentNameEncryptor contentNameEncryptor, IUserKeyManager userKeyManager,
        IContainerKeyEncryptor containerKeyEncryptor)
    {
        _contentKeyDecryptorService = contentKeyDecryptorService;
        _contentNameEncryptor = contentNameEncryptor;
        _userKeyManager = userKeyManager;
        _containerKeyEncryptor = containerKeyEncryptor;
    }

    public string GetPlainName(ApiMember apiMember)
    {
        if (apiMember.IsContainer())
        {
            var userKey = _userKeyManager.UserKey;

            // Decrypt returns an object, and only its Name is used. The null-forgiving operator
            // assumes the API name is present.
            return _containerKeyEncryptor.Decrypt(userKey, apiMember.KeyFile, apiMember.Name!).Name;
        }
        else
        {
            var contentKey = _contentKeyDecryptorService.DecryptParentKeyRecursively(apiMember);

            return _contentNameEncryptor.DecryptFileOrDirName(apiMember.Name!, apiMember.OverflowFile, contentKey);
        }
    }
}
