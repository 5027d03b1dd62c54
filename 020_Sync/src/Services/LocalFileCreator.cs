/*
 * Downloads a remote file into the local tree. The R2L conflict handler runs first and can veto
 * the creation. Otherwise the metadata strategy syncs the stored local and cloud records for the
 * member's pid, and the local record is re-read. The create-locally strategy then writes the file,
 * and its result updates the stored members.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.DB.Models;
using Common.Logging;
using Sync.Persistence;
using Sync.Persistence.DataTransferObjects;
using Sync.SyncEngine;
using Sync.Synchronization.SyncTemplates;
using Sync.SyncTemplates;

namespace Sync.Services
{
    public class LocalFileCreator : ILocalFileCreator
    {
        private readonly ILogger _logger;
        private readonly IR2LConflictHandler _r2LConflictHandler;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncStrategyFactory _syncStrategyFactory;

        public LocalFileCreator(ILogger logger, ISyncStrategyFactory syncStrategyFactory, IR2LConflictHandler r2LConflictHandler,
            ISyncDataStore syncDataStore)
        {
            _logger = logger;
            _syncStrategyFactory = syncStrategyFactory;
            _r2LConflictHandler = r2LConflictHandler;
            _syncDataStore = syncDataStore;
        }

        public async Task CreateFile(ApiMember apiMember, long parentLocalId, CancellationToken cancellationToken)
        {
            var handleConflictResult = await HandleConflict(apiMember, parentLocalId, cancellationToken);
            // A false result means skip. Only a warning is logged, so CreateLocallyService still
            // reports Succeeded.
            if (!handleConflictResult)
            {
                _logger.Warn("R2LCreate file was skipped!", apiMember);
                return;
            }

            await HandleFile(apiMember, parentLocalId, cancellationToken);
        }

        private async Task<bool> HandleConflict(ApiMember apiMember, long parentLocalId, CancellationToken cancellationToken)
        {
            return await _r2LConflictHandler.HandleR2LCreateFile(parentLocalId, apiMember, cancellationToken);
        }

        private async Task HandleFile(ApiMember apiMember, long parentLocalId, CancellationToken cancellationToken)
        {
            // Must run before the re-read, because it can change the LocalMember for this pid and
            // CreateAsync needs the updated record.
            await SyncMetadata(apiMember, parentLocalId);

            // get latest version of local member
            var localMemberLatest = RereadLocalMember(apiMember.Pid);

            var createFileData =
                await _syncStrategyFactory
                    .GetCreateFileLocally(apiMember)
                    .CreateAsync(apiMember, localMemberLatest, cancellationToken);

            // Stores whatever the create strategy reports back about the new local file.
            _syncDataStore.UpdateMembersAfterCreateFileLocally(createFileData);
        }

        private LocalMember RereadLocalMember(string pid)
        {
            return _syncDataStore.FindLocalByPid(pid);
        }

        private CloudMember RereadCloudMember(string pid)
        {
            return _syncDataStore.FindCloudByPid(pid);
        }

        private Task SyncMetadata(ApiMember apiMember, long parentLocalId)
        {
            // Both records are looked up by pid and passed exactly as found, so the metadata
            // strategy gets the store's current state.
            var localMember = RereadLocalMember(apiMember.Pid);
            var cloudMember = RereadCloudMember(apiMember.Pid);
            return _syncStrategyFactory.GetSyncMetadataStrategy(apiMember)
                .SyncMetadataForR2LCreate(localMember, cloudMember, apiMember, parentLocalId);
        }
    }
}
