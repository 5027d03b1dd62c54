/*
 * Finds the crypt containers in the repository that still exist on disk. It matches each stored
 * luid against a fresh file system snapshot of the start path and returns the matching snapshot
 * entries.
 */
using System.Collections.Generic;
using System.Linq;
using Core.DB;
using Core.Models;
using Core.Sync;
using Sync.Services;

namespace Sync.Crypt
{
    public class UnsyncedContainerFinder : IUnsyncedContainerFinder
    {
        private readonly ICryptContainerRepository _cryptContainerRepository;
        private readonly IFileSystemEnumerationService _fileSystemEnumerationService;

        public UnsyncedContainerFinder(IFileSystemEnumerationService fileSystemEnumerationService,
            ICryptContainerRepository cryptContainerRepository)
        {
            _fileSystemEnumerationService = fileSystemEnumerationService;
            _cryptContainerRepository = cryptContainerRepository;
        }

        public List<FileSystemEntry> GetUnsyncedCryptContainers(string startPath, string downloadsPath)
        {
            // ToDictionary throws if the snapshot holds two entries with the same luid; the
            // snapshot runs with no cancellation.
            var dictionary = _fileSystemEnumerationService.Snapshot(startPath, downloadsPath, CancellationToken.None).ToDictionary(d => d.Luid);
            var cryptContainers = _cryptContainerRepository.GetAll();

            var containerDeletionInfoList = new List<FileSystemEntry>();
            foreach (var cryptContainer in cryptContainers)
            {
                var luid = cryptContainer.Luid;
                // Stored containers with no entry on disk are skipped, and the output follows
                // repository order.
                if (dictionary.ContainsKey(luid))
                {
                    containerDeletionInfoList.Add(dictionary[luid]);
                }
            }

            return containerDeletionInfoList;
        }
    }
}
