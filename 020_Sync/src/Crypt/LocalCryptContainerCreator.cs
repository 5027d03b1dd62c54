/*
 * Creates folders on disk and registers them as crypt containers. Each folder is recorded as a
 * crypt member to sync and, once per luid, inserted into the crypt container repository.
 * CreateNewContainer chains creation, conversion and, optionally, opening the folder through the
 * explorer agent. CreateCryptFolder only creates the directory and registers nothing.
 */
using Common.Adapter;
using Common.DB.Models;
using Common.IoC;
using Core.DB;
using Core.Services;
using Sync.Services;
using Sync.Synchronization;

namespace Sync.Crypt
{
    public class LocalCryptContainerCreator : ILocalCryptContainerCreator
    {
        private readonly IDirectory _directory;
        private readonly IExplorerAgentService _explorerAgentService;
        private readonly ICryptContainerRepository _cryptContainerRepository;
        private readonly IMembersToSyncHandler _membersToSyncHandler;


        public LocalCryptContainerCreator(IDirectory directory, IExplorerAgentService explorerAgentService,
            ICryptContainerRepository cryptContainerRepository, IMembersToSyncHandler membersToSyncHandler)
        {
            _directory = directory;
            _explorerAgentService = explorerAgentService;
            _cryptContainerRepository = cryptContainerRepository;
            _membersToSyncHandler = membersToSyncHandler;
        }

        public void CreateNewContainer(string containerPath, bool openExplorer)
        {
            _directory.CreateDirectory(containerPath);
            // Runs after the directory is created, so the folder exists when its luid is read.
            ConvertToContainer(containerPath);
            if (openExplorer)
            {
                _explorerAgentService.Start(containerPath);
            }
        }

        public void CreateCryptFolder(string cryptFolderPath)
        {
            _directory.CreateDirectory(cryptFolderPath);
        }

        public void ConvertToContainer(string containerPath)
        {
            string containerLuid = IoCContainer.Resolve<IFileService>().TryGetLuid(containerPath);
            // Runs on every call, before the duplicate check; only the repository insert below is
            // skipped for a luid that is already present.
            _membersToSyncHandler.AddMember(containerLuid, containerPath, isCrypt: true);
            if (_cryptContainerRepository.Contains(containerLuid))
            {
                return;
            }

            _cryptContainerRepository.Insert(new CryptContainer { Luid = containerLuid });
        }
    }
}
