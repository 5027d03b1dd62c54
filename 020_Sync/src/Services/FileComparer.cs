/*
 * Decides whether a local file matches its remote counterpart. Encrypted remote members are
 * compared in stages: size, then mtime, then content. Plain members are judged only by the member
 * status service's metadata comparison.
 */
using System.Threading.Tasks;
using Common.DB.Models;
using Core.Crypt;
using Core.Utils;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;

namespace Sync.Services
{
    public class FileComparer : IFileComparer
    {
        private readonly IContentEncryptor _contentEncryptor;
        private readonly ICryptFileComparer _cryptFileComparer;
        private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
        private readonly IMemberStatusService _memberStatusService;

        public FileComparer(IMemberStatusService memberStatusService, ICryptMemberAnalyzer cryptMemberAnalyzer,
            IContentEncryptor contentEncryptor, ICryptFileComparer cryptFileComparer)
        {
            _memberStatusService = memberStatusService;
            _cryptMemberAnalyzer = cryptMemberAnalyzer;
            _contentEncryptor = contentEncryptor;
            _cryptFileComparer = cryptFileComparer;
        }

        public async Task<bool> LocalEqualsApi(LocalMember localMember, ApiMember apiMember)
        {
            if (_cryptMemberAnalyzer.IsCryptMember(apiMember))
            {
                return await LocalEqualsApiForCrypt(localMember, apiMember);
            }

            return LocalEqualsApiForPlain(localMember, apiMember);
        }

        /// <summary>
        /// The content comparison reads the local file from disk, so it runs only when size and
        /// mtime both match. A mismatch in either one returns false without touching the file
        /// content.
        /// </summary>
        private async Task<bool> LocalEqualsApiForCrypt(LocalMember localMember, ApiMember apiMember)
        {
            var filesEqual = SizeEquals(localMember, apiMember) && MtimeEquals(localMember, apiMember);
            if (filesEqual)
            {
                filesEqual = await ContentEquals(localMember, apiMember);
            }

            return filesEqual;
        }

        private bool SizeEquals(LocalMember localMember, ApiMember apiMember)
        {
            // The remote size is the encrypted size, so it is converted to a plain byte count
            // before being compared with the local size.
            var plainSize = (long)_contentEncryptor.ToPlainByteSize((ulong)apiMember.Size);
            return localMember.Size == plainSize;
        }

        private static bool MtimeEquals(LocalMember localMember, ApiMember apiMember)
        {
            return localMember.UnixMtime() == apiMember.UnixMtime();
        }

        private Task<bool> ContentEquals(LocalMember localMember, ApiMember apiMember)
        {
             return _cryptFileComparer.LocalContentEqualsRemoteContent(localMember, apiMember);
        }

        private bool LocalEqualsApiForPlain(LocalMember localMember, ApiMember apiMember)
        {
            return _memberStatusService.FilesIdenticalByContentMetadata(localMember, apiMember);
        }
    }
}
