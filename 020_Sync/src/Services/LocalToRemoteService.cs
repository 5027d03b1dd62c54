/*
 * Pushes a local file modification to the remote side and then updates the stored cloud record to
 * match. UpdateFileRemotely picks a strategy for the local member, marks the cloud member
 * upload-pending, and truncates the remote file to the local size. It then sends either just the
 * mtime (empty file) or content patches. Finally it rereads the server metadata, copies it into
 * the cloud member while clearing the pending state, and resets the local chash if it still
 * differs. The pending state is stored before any remote change and cleared only after the reread
 * succeeds, so if any awaited step throws, the record stays marked as Upload.
 */
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Common.Adapter;
using Common.Enumerations;
using Common.Extensions;
using Common.Logging;
using Core.API;
using Core.DB;
using Core.Services;
using Core.Utils;
using Sync.Persistence;
using Sync.SyncEngine;
using Sync.SyncTemplates;

namespace Sync.Services
{
    public class LocalToRemoteService : ILocalToRemoteService
    {
        private readonly IApiService _apiService;
        private readonly IHashSyncService _hashSyncService;
        private readonly ILocalSnapshotRepository _localSnapshotRepository;
        private readonly ILogger _logger;
        private readonly IMapper _mapper;
        private readonly IMemberHashesInvalidator _memberHashesInvalidator;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncStrategyFactory _syncStrategyFactory;

        public LocalToRemoteService(
            ISyncDataStore syncDataStore,
            IHashSyncService hashSyncService,
            IApiService apiService,
            ILocalSnapshotRepository localSnapshotRepository,
            ILogger logger,
            IMemberHashesInvalidator memberHashesInvalidator,
            ISyncStrategyFactory syncStrategyFactory,
            IMapper mapper)
        {
            _syncDataStore = syncDataStore;
            _hashSyncService = hashSyncService;
            _apiService = apiService;
            _localSnapshotRepository = localSnapshotRepository;
            _logger = logger;
            _memberHashesInvalidator = memberHashesInvalidator;
            _syncStrategyFactory = syncStrategyFactory;
            _mapper = mapper;
        }

        public async Task UpdateFileRemotely(Synchronization.SyncPassWorkItem item, CancellationToken cancellationToken)
        {
            var updateStrategy = _syncStrategyFactory.GetUpdateFileRemotelyStrategy(item.LocalMember);
            // The size is read once and used both for the truncate and for choosing the empty-file
            // path.
            var localFileSize = updateStrategy.GetLocalMemberSize(item.LocalMember);

            SetUploadPending(item.CloudMember);
            await updateStrategy.TruncateFile(item.ApiMember, localFileSize,
                item.LocalMember.ModificationTime);
            
            // A zero-length file has no content to patch, so only its modification time is sent.
            if (localFileSize == 0)
            {
                _logger.Info($"L2RModify to empty file for '{item.LocalMember.Name}', Luid: '{item.LocalMember.Luid}', Pid: '{item.LocalMember.Pid}'");
                await PatchRemoteMtime(item.ApiMember, item.LocalMember);
            }
            else
            {
                await updateStrategy.PatchL2R(item.ApiMember, item.LocalMember, cancellationToken);
            }

            // Rereading makes the cloud record use the server's resulting size, mtime and chash
            // rather than local values.
            item.ApiMember = await RereadApiMember(item.ApiMember.Pid);

            UpdateCloud(item.ApiMember, item.CloudMember);

            // Runs last, so the comparison uses the freshly reread server chash.
            ResetLocalMemberChashToPreventSyncLoop(item.ApiMember, item.LocalMember);
        }

        /// <summary>
        /// When the server chash differs from the local one after upload, the local chash is reset
        /// and saved; the logged reason is to avoid a sync loop.
        /// </summary>
        private void ResetLocalMemberChashToPreventSyncLoop(Common.DB.Models.ApiMember apiMember,
            Common.DB.Models.LocalMember localMember)
        {
            if (apiMember.Chash == localMember.Chash)
            {
                return;
            }

            _logger.Warn($"LocalMember.Chash and apiMember.chash for member with name '{apiMember.Name}' are different. " +
                         $"Resetting localMember.Chash to prevent sync loop. For details see SAHWC-1822 / HWD-900.");
            
            _memberHashesInvalidator.ResetChashToPreventSyncLoop(localMember);
            _localSnapshotRepository.Update(localMember);
        }
        
        private async Task PatchRemoteMtime(Common.DB.Models.ApiMember apiMember,
            Common.DB.Models.LocalMember localMember)
        {
            // The remote metadata expects the modification time as a Unix timestamp.
            var mtime = localMember.UnixMtime();
            await _apiService.ExecuteWithAccessTokenAsync(new PatchMetadata(apiMember.Pid, mtime));
        }

        private async Task<Common.DB.Models.ApiMember> RereadApiMember(string pid)
        {
            // Fetches current metadata for the pid and maps it into the ApiMember model used by
            // the sync item.
            var metadata = await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(pid, ""));
            return _mapper.Map<Common.DB.Models.ApiMember>(metadata);
        }

        private void UpdateCloud(Common.DB.Models.ApiMember apiMember, Common.DB.Models.CloudMember cloudMember)
        {
            cloudMember.Size = apiMember.Size;
            cloudMember.ModificationTime = apiMember.ModificationTime;
            cloudMember.Chash = apiMember.Chash;

            // Computed after size, mtime and chash are assigned, so the hash sees the new values.
            cloudMember.Mhash = _hashSyncService.GetMhash(cloudMember);

            // Clearing the pending state here marks the upload begun in SetUploadPending as
            // finished.
            cloudMember.PendingTransferState = PendingTransferState.None;
            _syncDataStore.Update(cloudMember);
        }

        /// <summary>
        /// Persisted immediately so an interrupted upload remains visible as pending.
        /// </summary>
        private void SetUploadPending(Common.DB.Models.CloudMember cloudMember)
        {
            cloudMember.PendingTransferState = PendingTransferState.Upload;
            _syncDataStore.Update(cloudMember);
        }
    }
}
