/*
 * Builds full server paths for the overflow and key files of encrypted members by joining a
 * directory with the names from the name provider. Folders and containers keep these files inside
 * their own path. An encrypted file's files sit beside it in its parent directory, which is found
 * by cutting the file name off the end of its path.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Extensions;
using Core.Crypt;
using Core.Extensions;
using Core.Utils;
using System;

namespace Sync.Crypt
{
    public class MetadataApiPathProvider : IMetadataApiPathProvider
    {
        private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
        private readonly IMetadataApiNameProvider _metadataApiNameProvider;

        public MetadataApiPathProvider(IMetadataApiNameProvider metadataApiNameProvider,
            ICryptMemberAnalyzer cryptMemberAnalyzer)
        {
            _metadataApiNameProvider = metadataApiNameProvider;
            _cryptMemberAnalyzer = cryptMemberAnalyzer;
        }


        public string GetOverflowFilePath(ApiMember apiMember)
        {
            GuardContainerHasNoOverflowFile(apiMember);
            GuardDoesntRequireAnOverflowFile(apiMember);
            if (apiMember.IsCryptFolder()) return apiMember.Path + "/" + _metadataApiNameProvider.GetOverflowFileName(apiMember);
            // Assumes Path ends with "/" plus Name. For Path "/a/b/x.0.d" and Name "x.0.d", six
            // characters are cut to give "/a/b", then "/" and the overflow name are appended.
            if (apiMember.IsCryptFile()) return apiMember.Path[..^(apiMember.Name.Length + "/".Length)] + "/" + _metadataApiNameProvider.GetOverflowFileName(apiMember);
            throw new ArgumentException(
                $@"Element type is either a plain file or not supported. ApiMember: {Environment.NewLine}{apiMember.ToFullString()}");
        }

        public string GetKeyFilePath(ApiMember apiMember)
        {
            // The container check comes first, so containers never reach the file branch and their
            // key file is placed inside the container path.
            if (apiMember.IsContainer() || apiMember.IsCryptFolder()) return apiMember.Path + "/" + _metadataApiNameProvider.GetKeyFileName(apiMember);
            if (apiMember.IsCryptFile()) return apiMember.Path[..^(apiMember.Name.Length + "/".Length)] + "/" + _metadataApiNameProvider.GetKeyFileName(apiMember);
            throw new ArgumentException(
                $@"Element type is either a plain file or not supported. ApiMember: {Environment.NewLine}{apiMember.ToFullString()}");
        }

        private static void GuardContainerHasNoOverflowFile(ApiMember apiMember)
        {
            if (apiMember.IsContainer())
                throw new ArgumentException(
                    $@"A container has no overflow file. Dont try to get a path for one. ApiMember: {Environment.NewLine}{apiMember.ToFullString()}");
        }

        /// <summary>
        /// Other member types pass this guard and reach the final throw in GetOverflowFilePath. The
        /// name provider repeats both checks when asked for the name.
        /// </summary>
        private void GuardDoesntRequireAnOverflowFile(ApiMember apiMember)
        {
            if (apiMember.IsCryptFolder() || apiMember.IsCryptFile())
                if (!_cryptMemberAnalyzer.RequiresOverflow(apiMember))
                    throw new ArgumentException(
                        $@"This crypt element doesnt need any overflow file. Dont try to get a path for one. ApiMember: {Environment.NewLine}{apiMember.ToFullString()}");
        }
    }
}
