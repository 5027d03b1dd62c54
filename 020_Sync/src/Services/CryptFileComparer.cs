/*
 * Checks whether a local file's content matches an encrypted remote file. The file key is
 * decrypted from the remote member, and the block level is derived from the remote size. At level
 * 0 or 1, the whole local file is encrypted in memory and its Chash is compared with the remote
 * one. At level 2 and above, the local file is streamed to a chunk comparer, and it counts as
 * equal only when no changed chunks come back.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Adapter;
using Common.DB.Models;
using Core.DB;
using Core.Services;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;

namespace Sync.Services
{
    public class CryptFileComparer : ICryptFileComparer
    {
        private readonly IContentEncryptor _contentEncryptor;
        private readonly IContentKeyDecryptorService _contentKeyDecryptorService;
        private readonly IFile _file;
        private readonly IFileStreamFactory _fileStreamFactory;
        private readonly IHashSyncService _hashSyncService;
        private readonly IL2RCryptContentComparer _l2RCryptContentComparer;
        private readonly ILocalPathService _localPathService;
        private readonly IMemoryStreamFactory _memoryStreamFactory;

        public CryptFileComparer(IHashSyncService hashSyncService, IContentKeyDecryptorService contentKeyDecryptorService,
            ILocalPathService localPathService, IFile file, IContentEncryptor contentEncryptor,
            IMemoryStreamFactory memoryStreamFactory, IFileStreamFactory fileStreamFactory,
            IL2RCryptContentComparer l2RCryptContentComparer)
        {
            _hashSyncService = hashSyncService;
            _contentKeyDecryptorService = contentKeyDecryptorService;
            _localPathService = localPathService;
            _file = file;
            _contentEncryptor = contentEncryptor;
            _memoryStreamFactory = memoryStreamFactory;
            _fileStreamFactory = fileStreamFactory;
            _l2RCryptContentComparer = l2RCryptContentComparer;
        }

        /// <summary>
        /// The level and the key both come from the remote member, so the local bytes are measured
        /// against the remote encryption parameters. A level below 2 takes the synchronous
        /// in-memory path; any other level is awaited on the streaming path.
        /// </summary>
        public async Task<bool> LocalContentEqualsRemoteContent(LocalMember localMember, ApiMember apiMember)
        {
            var maxBlockLevelForFileSize = _hashSyncService.GetMaxBlockLevelForFileSize(apiMember.Size);
            var fileKey = _contentKeyDecryptorService.DecryptMemberKeyRecursively(apiMember);

            var localPath = _localPathService.GetLocalPath(localMember);

            var result =  maxBlockLevelForFileSize < 2
                ? FilesEqualForL0AndL1(localMember, apiMember, maxBlockLevelForFileSize, fileKey, localPath)
                : await FilesEqualForL2AndHigher(apiMember, fileKey, localPath);

            return result;
        }

        /// <summary>
        /// The Chash of the locally encrypted bytes is compared as a string with the remote
        /// member's Chash, so any difference in content or length makes the result false.
        /// </summary>
        private bool FilesEqualForL0AndL1(LocalMember localMember, ApiMember apiMember, int fileLevel, ContentKey fileKey,
            string localPath)
        {
            var localFileCryptContent = EncryptLocalFile(localMember, fileKey, localPath);

            var localFileChash = CalculateLocalChash(fileLevel, localFileCryptContent);

            return localFileChash == apiMember.Chash;
        }

        private byte[] EncryptLocalFile(LocalMember localMember, ContentKey fileKey, string localPath)
        {
            // Reads the entire file into memory at once; this method is reached only for level 0
            // and 1.
            var localFileContent = _file.ReadAllBytes(localPath);
            // Encrypts the whole content as read from disk, so a file that changed size
            // since it was recorded yields a different hash.
            var localFileCryptContent =
                _contentEncryptor.Encrypt(fileKey, localFileContent, 0, localFileContent.Length);
            return localFileCryptContent;
        }

        /// <summary>
        /// Wraps the encrypted bytes in a memory stream and hashes them at the file's level, with 0
        /// for the last two arguments. The hash is then turned into the same string form that is
        /// compared against apiMember.Chash.
        /// </summary>
        private string CalculateLocalChash(int fileLevel, byte[] localFileCryptContent)
        {
            var localFileCryptContentStream = _memoryStreamFactory.NewMemoryStream(localFileCryptContent);
            var localFileChashBytes = _hashSyncService.GetLevelBlockChash(localFileCryptContentStream, fileLevel, 0, 0);
            return _hashSyncService.HashToString(localFileChashBytes);
        }

        private async Task<bool> FilesEqualForL2AndHigher(ApiMember apiMember, ContentKey fileKey, string localPath)
        {
            // The stream is opened read-only with read sharing, and it is disposed after the
            // comparison even if the comparer throws.
            using (var fileStream = NewFileStream(localPath))
            {
                var changedChunks = await _l2RCryptContentComparer.GetPatchesOfChangedChunks(apiMember, fileStream, fileKey);
                // An empty patch list means every chunk matched; a single patch is enough to make
                // the contents unequal.
                return !changedChunks.Any();
            }
        }

        private IFileStream NewFileStream(string localPath)
        {
            return _fileStreamFactory.NewFileStream(localPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}
