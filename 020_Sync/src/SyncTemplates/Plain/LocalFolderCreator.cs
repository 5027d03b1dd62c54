/*
 * Creates a local folder for a remote folder or container. CreateFolderAsync first asks the
 * conflict handler and stops if it answers false. Otherwise it creates the directory and lets the
 * metadata strategy chosen for the ApiMember store the records. It then saves the new directory's
 * Luid on the local record and marks the parent as having subfolders in both its local and cloud
 * records. For a container it also writes a fresh container ini.
 */
using System.Threading.Tasks;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using Core.Crypt;
using Core.Utils;
using Sync.Persistence;
using Sync.Services;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain
{
    public class LocalFolderCreator : ILocalFolderCreator
    {
        readonly IDirectory _directory;
        readonly IFileService _fileService;
        readonly ILocalContainerIni _localContainerIni;
        readonly ILogger _logger;
        readonly IR2LConflictHandler _r2LConflictHandler;
        readonly ISyncDataStore _syncDataStore;
        readonly ISyncStrategyFactory _syncStrategyFactory;

        public LocalFolderCreator
        (
            IR2LConflictHandler r2LConflictHandler,
            IDirectory directory,
            IFileService fileService,
            ISyncStrategyFactory syncStrategyFactory,
            ILogger logger,
            ISyncDataStore syncDataStore,
            ILocalContainerIni localContainerIni
        )
        {
            _r2LConflictHandler = r2LConflictHandler;
            _directory = directory;
            _fileService = fileService;
            _syncStrategyFactory = syncStrategyFactory;
            _logger = logger;
            _syncDataStore = syncDataStore;
            _localContainerIni = localContainerIni;
        }

        public async Task CreateFolderAsync(ApiMember apiMember, LocalMember parentLocalMember)
        {
            // A false answer from the conflict handler skips the whole creation.
            if (!await HandleConflicts(apiMember, parentLocalMember.Id))
            {
                return;
            }

            await ExecuteR2LCreation(apiMember, parentLocalMember);
        }

        async Task<bool> HandleConflicts(ApiMember apiMember, long parentLocalId)
        {
            return await _r2LConflictHandler.HandleR2LCreateFolder(parentLocalId, apiMember);
        }

        async Task ExecuteR2LCreation(ApiMember apiMember, LocalMember parentLocalMember)
        {
            _logger.Info($"R2LCreate plain or crypt folder or container '{apiMember.LocalName}' ('{apiMember.Name}'), Pid: '{apiMember.Pid}'");
            _directory.CreateDirectory(apiMember.LocalPath);
            // Metadata sync must come before the Luid step, because PersistNewLuid loads the local
            // record by Pid and updates it, so that record has to exist by then.
            await SyncMetadata(apiMember, parentLocalMember.Id);
            var luid = _fileService.GetLuid(apiMember.LocalPath);
            PersistNewLuid(apiMember, luid);
            UpdateParentHasDirs(parentLocalMember);
            CreateIniForContainer(apiMember);
        }

        void CreateIniForContainer(ApiMember apiMember)
        {
            // Only containers get an ini, reset and saved with the container's local path and its
            // remote name.
            if (apiMember.IsContainer())
            {
                _localContainerIni.ResetAndSave(apiMember.LocalPath, apiMember.Name);
            }
        }

        async Task SyncMetadata(ApiMember apiMember, long parentLocalId)
        {
            // Whatever records are already stored under this Pid are passed to the strategy
            // together with the parent's local Id.
            var localMember = _syncDataStore.FindLocalByPid(apiMember.Pid);
            var cloudMember = _syncDataStore.FindCloudByPid(apiMember.Pid);
            await _syncStrategyFactory.GetSyncMetadataStrategy(apiMember).SyncMetadataForR2LCreate(localMember, cloudMember, apiMember, parentLocalId);
        }

        void PersistNewLuid(ApiMember apiMember, string luid)
        {
            var localMember = _syncDataStore.FindLocalByPid(apiMember.Pid);
            localMember.Luid = luid;
            _syncDataStore.Update(localMember);
        }

        void UpdateParentHasDirs(LocalMember parentLocalMember)
        {
            // Both the local and the cloud record of the parent are flagged, so they agree that it
            // now holds a folder.
            parentLocalMember.HasDirs = true;
            _syncDataStore.Update(parentLocalMember);
            // The parent's cloud record is looked up by its local Id first, and by its Pid only
            // when that finds nothing.
            var parentCloudMember = _syncDataStore.FindCloudById(parentLocalMember.Id) ?? _syncDataStore.FindCloudByPid(parentLocalMember.Pid);
            parentCloudMember.HasDirs = true;
            _syncDataStore.Update(parentCloudMember);
        }
    }
}
