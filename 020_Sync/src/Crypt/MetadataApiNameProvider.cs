/*
 * Builds the server-side names of the extra files that belong to encrypted members: overflow files
 * and key files. Containers get the fixed key name from the container encryptor. Encrypted folders
 * get a key name made by encrypting the local name with the parent's decrypted key. Encrypted
 * files get one by rewriting the end of their own name. Any member type it cannot name makes it
 * throw ArgumentException with the member's full description.
 */
using Common.DB.Models.BaseModels;
using Common.DB.Models;
using Common.Extensions;
using Core.Crypt;
using Core.Extensions;
using Core.Utils;
using Crypt;
using System;

namespace Sync.Crypt
{
    public class MetadataApiNameProvider : IMetadataApiNameProvider
    {
        private readonly IContainerEncryptor _containerEncryptor;
        private readonly IContentKeyDecryptorService _contentKeyDecryptorService;
        private readonly IContentNameEncryptor _contentNameEncryptor;
        private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
        private readonly IOverflowFileNameProvider _overflowFileNameProvider;

        public MetadataApiNameProvider(IContainerEncryptor containerEncryptor,
            IContentKeyDecryptorService contentKeyDecryptorService,
            IContentNameEncryptor contentNameEncryptor,
            ICryptMemberAnalyzer cryptMemberAnalyzer,
            IOverflowFileNameProvider overflowFileNameProvider)
        {
            _containerEncryptor = containerEncryptor;
            _contentKeyDecryptorService = contentKeyDecryptorService;
            _contentNameEncryptor = contentNameEncryptor;
            _cryptMemberAnalyzer = cryptMemberAnalyzer;
            _overflowFileNameProvider = overflowFileNameProvider;
        }

        /// <summary>
        /// Containers are rejected first. Otherwise the member must be a crypt member whose
        /// relevant name exists and is not a container name, and it must also need an overflow
        /// file, before the overflow name provider is asked.
        /// </summary>
        public string GetOverflowFileName(BaseMember member)
        {
            GuardContainerHasNoOverflowFile(member);
            if (_cryptMemberAnalyzer.IsCryptMember(member) && 
                member.SelectRelevantName() is not null &&
                !member.SelectRelevantName().IsContainerName())
            {
                GuardDoesntRequireAnOverflowFile(member);
                return _overflowFileNameProvider.GetOverflowFileName(member);
            }
            throw new ArgumentException(
                $@"Element type is either a plain file or not supported. ApiMember: {Environment.NewLine}{member.ToFullString()}");
        }

        public string GetKeyFileName(ApiMember apiMember)
        {
            if (apiMember.IsContainer()) return _containerEncryptor.GetContainerKeyName();
            if (apiMember.IsCryptFolder())
            {
                // Needs the parent's key decrypted through the whole ancestor chain, because the
                // folder's key file name comes from encrypting its local name with that key.
                var parentKey = _contentKeyDecryptorService.DecryptParentKeyRecursively(apiMember);
                var encryptedDirName = _contentNameEncryptor.EncryptDirName(apiMember.LocalName, parentKey);
                return encryptedDirName.KeyFileName;
            }
            if (apiMember.IsCryptFile())
                //remove .d append .k
                return apiMember.Name[..^".0.d".Length] + ".-.0.k";
            throw new ArgumentException(
                $@"Element type is either a plain file or not supported. ApiMember: {Environment.NewLine}{apiMember.ToFullString()}");
        }

        private static void GuardContainerHasNoOverflowFile(BaseMember member)
        {
            if (member.IsContainer())
                throw new ArgumentException(
                    $@"A container has no overflow file. Dont try to get a name for one. ApiMember: {Environment.NewLine}{member.ToFullString()}");
        }

        private void GuardDoesntRequireAnOverflowFile(BaseMember member)
        {
            if (!_cryptMemberAnalyzer.RequiresOverflow(member))
                throw new ArgumentException(
                    $@"This crypt element doesnt need any overflow file. Dont try to get a name for one. ApiMember: {Environment.NewLine}{member.ToFullString()}");
        }
    }
}
