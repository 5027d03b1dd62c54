/*
 * Reconciles modification times between the server's ApiMember, the last known cloud record and
 * the local record. A remote change is copied into the cloud record, the local record and, for
 * files, the file on disk. A local change is patched to the server. If the local time is out of
 * range, or the item is a non-writable folder, the remote time overwrites the local one instead.
 * Each update recomputes Mhash and stores the record in the sync data store, and overlay icons are
 * refreshed afterwards.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Common.Logging;
using Core.API;
using Core.Services;
using Core.Utils;
using Sync.Persistence;
using Sync.SyncEngine;
using Sync.Synchronization;
using System;
using System.Threading.Tasks;

namespace Sync.Services
{
    public class MtimeService : IMtimeService
    {
        private readonly IApiService _apiService;
        private readonly IDatetimeTimestampService _datetimeTimestampService;
        private readonly IFileService _fileService;
        private readonly IHashSyncService _hashSyncService;
        private readonly ILogger _logger;
        private readonly IShellItemService _shellItemService;
        private readonly ISyncDataStore _syncDataStore;

        public MtimeService(ILogger logger, IFileService fileService, IDatetimeTimestampService datetimeTimestampService,
            IApiService apiService, IHashSyncService hashSyncService, IShellItemService shellItemService,
            ISyncDataStore syncDataStore)
        {
            _logger = logger;
            _fileService = fileService;
            _datetimeTimestampService = datetimeTimestampService;
            _apiService = apiService;
            _hashSyncService = hashSyncService;
            _shellItemService = shellItemService;
            _syncDataStore = syncDataStore;
        }

        public async Task HandleMtime(ApiMember apiMember, LocalMember localMember, CloudMember cloudMember,
            SyncOperationResult syncOperationResult)
        {
            // Nothing is done without both records, or while an upload or download is pending.
            if (localMember == null || cloudMember == null || SkipChangingMtime(cloudMember.PendingTransferState))
                return;

            var pathToMember = apiMember.LocalPath;
            // The remote change is checked first, so when both sides changed the remote time wins;
            // e.g. cloud 10:00, api 10:05, local 10:02 takes the remote branch.
            if (cloudMember.ModificationTime != apiMember.ModificationTime)
                HandleApiMtimeChanged(apiMember, localMember, cloudMember, pathToMember, syncOperationResult);
            else if (localMember.ModificationTime != cloudMember.ModificationTime)
                try
                {
                    await HandleLocalMtimeChanged(apiMember, localMember, cloudMember, pathToMember,
                        syncOperationResult);
                    _shellItemService.RefreshOverlayIconsByApiMember(apiMember);
                }
                catch (TimeoutException)
                {
                    // A timeout while patching becomes an ApiException with ServiceNotAvailable,
                    // which the sibling catch below does not catch.
                    _logger.Error("Timeout Exception. Service is not available");
                    throw new ApiException { ApiError = ApiErrorState.ServiceNotAvailable };
                }
                catch (Exception ex)
                {
                    // Other failures are logged and rethrown unchanged, and the overlay refresh is
                    // skipped.
                    _logger.Error("Create Exception", ex);
                    throw;
                }
        }

        private bool SkipChangingMtime(PendingTransferState transferState)
        {
            return transferState == PendingTransferState.Upload || transferState == PendingTransferState.Download;
        }

        private async Task MetaUpdateChangedLocally(LocalMember localMember, CloudMember cloudMember)
        {
            // The cloud record takes the local time and is stored before the patch call, so it
            // already holds the new time if the call throws.
            UpdateCloudMember(localMember, cloudMember);

            await _apiService.ExecuteWithAccessTokenAsync(new PatchMetadata(cloudMember.Pid, localMember.UnixMtime()));
        }

        private void HandleApiMtimeChanged(ApiMember apiMember, LocalMember localMember, CloudMember cloudMember,
            string newLocalPath, SyncOperationResult result)
        {
            _logger.Info("Remote Mtime changed for {0}", localMember.Name);

            ApplyApiMtimeToLocalAndCloudMember(apiMember, localMember, cloudMember, newLocalPath);

            _shellItemService.RefreshOverlayIconsByApiMember(apiMember);

            result.IsMemberModified = true;
        }


        private async Task HandleLocalMtimeChanged(ApiMember apiMember, LocalMember localMember, CloudMember cloudMember,
            string newLocalPath, SyncOperationResult result)
        {
            // An out-of-range local time, or a change to a folder that cannot be written, is not
            // sent; the remote time is put back locally instead.
            if (IsDatetimeOutOfRange(localMember) || IsNonWritableFolder(apiMember))
            {
                _logger.Info("Local Mtime changed for {0}", localMember.Name);
                ApplyApiMtimeToLocalAndCloudMember(apiMember, localMember, cloudMember, newLocalPath);
                result.IsMemberModified = true;
            }
            else
            {
                _logger.Info("Local Mtime changed for {0}. Update api member", localMember.Name);
                // This path leaves IsMemberModified unset.
                await MetaUpdateChangedLocally(localMember, cloudMember);
            }
        }

        private bool IsDatetimeOutOfRange(LocalMember localMember)
        {
            return _datetimeTimestampService.IsDatetimeOutOfRange(localMember.ModificationTime);
        }

        private static bool IsNonWritableFolder(ApiMember apiMember)
        {
            return apiMember.IsFolder && !apiMember.Writable;
        }

        private void ApplyApiMtimeToLocalAndCloudMember(
            ApiMember apiMember, LocalMember localMember, CloudMember cloudMember, string pathToMember)
        {
            try
            {
                // The cloud record is updated first; only files go through the file service, and
                // folders go straight to the local record.
                UpdateCloudMember(apiMember, cloudMember);

                // If writing the file info fails, the local record keeps its old time, so the
                // local and cloud records stay different.
                if (ApiMemberIsFileButUpdateInformationFailed(apiMember, pathToMember)) return;
                UpdateLocalMember(apiMember, localMember);
            }
            catch (Exception e)
            {
                _logger.Error($"Failed {nameof(ApplyApiMtimeToLocalAndCloudMember)}", e);
                throw;
            }
        }

        private bool ApiMemberIsFileButUpdateInformationFailed(ApiMember apiMember, string pathToMember)
        {
            return apiMember.IsFile && UpdateFileInformationFailed(apiMember, pathToMember);
        }

        private bool UpdateFileInformationFailed(ApiMember apiMember, string pathToMember)
        {
            return !_fileService.UpdateFileInfos(apiMember, pathToMember);
        }

        private void UpdateLocalMember(ApiMember apiMember, LocalMember localMember)
        {
            localMember.ModificationTime = apiMember.ModificationTime;
            // Mhash is recomputed after the new time is set, from the updated member.
            localMember.Mhash = _hashSyncService.GetMhash(localMember);

            _syncDataStore.Update(localMember);
        }

        /// <summary>
        /// Takes BaseMember so the source can be the ApiMember for remote changes or the
        /// LocalMember for local ones.
        /// </summary>
        private void UpdateCloudMember(BaseMember sourceMember, CloudMember cloudMember)
        {
            cloudMember.ModificationTime = sourceMember.ModificationTime;
            cloudMember.Mhash = _hashSyncService.GetMhash(cloudMember);

            _syncDataStore.Update(cloudMember);
        }
    }
}
