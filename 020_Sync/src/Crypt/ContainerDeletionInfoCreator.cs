/*
 * Builds deletion records for the crypt containers that the finder reports under the sync folder,
 * copying each container's path and folder flag into a ContainerDeletionInfo. The downloads folder
 * path is passed through to the finder unchanged.
 */
using System.Collections.Generic;
using Core.Models;
using Core.Sync;

namespace Sync.Crypt
{
    public class ContainerDeletionInfoCreator : IContainerDeletionInfoCreator
    {
        private readonly IUnsyncedContainerFinder _unsyncedContainerFinder;

        public ContainerDeletionInfoCreator(IUnsyncedContainerFinder unsyncedContainerFinder)
        {
            _unsyncedContainerFinder = unsyncedContainerFinder;
        }

        public List<ContainerDeletionInfo> CreateUnsyncedContainerDeletionInfo(ISyncFolder syncFolder)
        {
            var unsyncedContainers = _unsyncedContainerFinder.GetUnsyncedCryptContainers(syncFolder.SyncFolderPath,
                syncFolder.DownloadsFolderPath);

            var teamSpaceContainerDeletionInfo = new List<ContainerDeletionInfo>();
            // One record per found container, in the finder's order; when none are found the
            // result is an empty list, not null.
            foreach (var cryptContainer in unsyncedContainers)
            {
                var containerDelationInfo = new ContainerDeletionInfo
                {
                    Path = cryptContainer.Path,
                    IsFolder = cryptContainer.IsFolder
                };
                teamSpaceContainerDeletionInfo.Add(containerDelationInfo);
            }

            return teamSpaceContainerDeletionInfo;
        }
    }
}
