/*
 * Walks every crypt container in the local snapshot repository and resolves its local folder by
 * snapshot id. Ensure then writes the container's ini with its encrypted name when none exists,
 * and ClearAll invalidates the ini. Containers whose path lookup throws or returns a blank path
 * are skipped, so one unresolvable container does not stop the rest.
 */
using Common.DB.Models;
using Core.Crypt;
using Core.DB;
using Sync.Services;

namespace Sync.Crypt
{
    public class CryptIniFileInspector : ICryptIniFileInspector
    {
        private readonly ILocalSnapshotRepository _localSnapshotRepository;
        private readonly ILocalContainerIni _localContainerIni;
        private readonly ISyncIndependentLocalPathService _syncIndependentLocalPathService;

        public CryptIniFileInspector(ILocalContainerIni localContainerIni,
            ISyncIndependentLocalPathService localPathService, ILocalSnapshotRepository localSnapshotRepository)
        {
            _localContainerIni = localContainerIni;
            _syncIndependentLocalPathService = localPathService;
            _localSnapshotRepository = localSnapshotRepository;
        }

        public void Ensure()
        {
            foreach (var localSnapshot in _localSnapshotRepository.GetCryptContainers())
            {
                string folderPath;
                
                // The bare catch swallows any exception from the path lookup; the container is
                // then passed over without anything being logged.
                try
                {
                    folderPath = _syncIndependentLocalPathService.GetLocalPath(localSnapshot.Id);

                    if (string.IsNullOrWhiteSpace(folderPath))
                    {
                        continue;
                    }
                }
                catch
                {
                    continue;
                }

                _localContainerIni.SaveIfNotExist(folderPath, localSnapshot.EncryptedName);
            }
        }

        public void ClearAll()
        {
            foreach (var localSnapshot in _localSnapshotRepository.GetCryptContainers())
            {
                string folderPath;
                
                try
                {
                    folderPath = _syncIndependentLocalPathService.GetLocalPath(localSnapshot.Id);

                    if (string.IsNullOrWhiteSpace(folderPath))
                    {
                        continue;
                    }
                }
                catch
                {
                    continue;
                }

                // ClearAll repeats Ensure's lookup and skipping rules exactly; only this final
                // call differs.
                _localContainerIni.InvalidateIni(folderPath);
            }
        }
    }
}
