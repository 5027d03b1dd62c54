/*
 * Checks that a cloud member's key file is usable and reports CryptError otherwise. A member
 * without a key file fails, and a container with one passes without any decryption. Any other
 * member passes only if its parent key chain decrypts and its key file then decrypts under that
 * parent key with the member's LocalName.
 */
using Common.DB.Models;
using Common.Enumerations;
using Core.Crypt;
using Core.Services;
using Sync.Crypt;

namespace Sync.Services
{
    public class HasValidApiKeyValidationRule : IValidationRule
    {
        private ApiMember _apiMember;
        private IContentKeyDecryptorService _contentKeyDecryptorService;
        private global::Crypt.IContentKeyEncryptor _contentKeyEncryptor;
        private ICryptMemberAnalyzer _cryptMemberAnalyzer;

        public HasValidApiKeyValidationRule(ApiMember apiMember, IContentKeyDecryptorService contentKeyDecryptorService,
            global::Crypt.IContentKeyEncryptor contentKeyEncryptor, ICryptMemberAnalyzer cryptMemberAnalyzer)
        {
            _apiMember = apiMember;
            _contentKeyDecryptorService = contentKeyDecryptorService;
            _contentKeyEncryptor = contentKeyEncryptor;
            _cryptMemberAnalyzer = cryptMemberAnalyzer;
        }

        public virtual ValidationMemberResult Validate()
        {
            // The helper always creates a fresh result and never adds errors to it, so CryptError
            // is the only error this rule can report.
            if (!ApiMemberHasValidKey(out var result))
            {
                result.AddValidationError(OperationExecutionError.CryptError);
            }

            return result;
        }

        private bool ApiMemberHasValidKey(out ValidationMemberResult result)
        {
            result = new ValidationMemberResult();

            if (_apiMember.KeyFile == null)
            {
                return false;
            }

            // Containers skip the decryption attempt, so for them only the presence of a KeyFile
            // is checked.
            if (_cryptMemberAnalyzer.IsContainer(_apiMember))
            {
                return true;
            }

            // Any exception while decrypting, the parent key chain included, is treated as an
            // invalid key.
            try
            {
                var parentKey = _contentKeyDecryptorService.DecryptParentKeyRecursively(_apiMember);
                // The decrypted key is discarded; all that matters is whether Decrypt completes
                // without throwing.
                _contentKeyEncryptor.Decrypt(_apiMember.KeyFile, parentKey, _apiMember.LocalName);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
