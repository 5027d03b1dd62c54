/*
 * Decides by a folder's luid whether it belongs to a crypt container. It first checks whether a
 * container record with that luid exists, then whether a stored local member with that luid is
 * marked crypt.
 */
using Sync.Persistence;
using Sync.Services;

namespace Sync.Crypt
{
    public class CryptContainerPathAnalyzerHelper : ICryptContainerPathAnalyzerHelper
    {
        private readonly IFileService _fileService;
        private readonly ISyncDataStore _syncDataStore;

        public CryptContainerPathAnalyzerHelper(IFileService fileService, ISyncDataStore syncDataStore)
        {
            _fileService = fileService;
            _syncDataStore = syncDataStore;
        }

        public bool PathIsInCryptContainer(string folderPath)
        {
            string luid = _fileService.GetLuid(folderPath);
            if (IsContainer(luid))
            {
                return true;
            }

            var localMember = _syncDataStore.FindLocalByLuid(luid);
            // When no local member has the luid, the answer is false.
            return localMember != null && localMember.IsCrypt;
        }

        private bool IsContainer(string luid)
        {
            return _syncDataStore.ContainsContainer(luid);
        }
    }
}
