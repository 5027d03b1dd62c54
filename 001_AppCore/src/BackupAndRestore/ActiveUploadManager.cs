/*
 * Tracks one large file upload across backup runs, so an interrupted upload can resume instead of
 * starting over. SetActiveUpload saves an item to the repository only when the file is larger than
 * one upload request. PrepareActiveUpload runs before a backup list is executed: it reloads that
 * record and asks the server for the partial file's metadata. It then either marks the matching
 * list item ContinueUpload, storing the server size and id, or appends the stale record as
 * DeletePartiallyUploaded. ContinueActiveUpload passes the stored id and offset to the uploader
 * and clears the record afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.Upload;
using Core;
using Core.API;
using Core.Services;

namespace App.Core.BackupAndRestore
{
    public class ActiveUploadManager : IActiveUploadManager
    {
        private readonly IActiveUploadRepository _activeUploadRepository;
        private readonly global::Core.BackupAndRestore.IBackupApiService _backupApiService;
        private readonly IPathMapper _pathMapper;
        private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;
        private readonly IUploadRequestSizeService _uploadRequestSizeService;
        private readonly IBackupFileUploader _backupFileUploader;
        /// <summary>
        /// Byte offset already on the server for the resumed upload, and 0 when nothing resumes.
        /// BackupExecutor reads it through GetAlreadyUploadedBytes and subtracts it from the
        /// progress total.
        /// </summary>
        private long _alreadyUploadedSizeInBytes;
        /// <summary>
        /// Server id of the partial file, passed to the uploader together with the offset.
        /// </summary>
        private string _activeUploadedPid;

        /// <summary>
        /// Guards RemoveActiveUpload, so the repository file is only deleted while this flag says a
        /// record exists.
        /// </summary>
        private bool _hasActiveUpload;

        public ActiveUploadManager(
            IActiveUploadRepository activeUploadRepository,
            global::Core.BackupAndRestore.IBackupApiService backupApiService,
            IPathMapper pathMapper,
            IWebExceptionAnalyzer webExceptionAnalyzer,
            IUploadRequestSizeService uploadRequestSizeService,
            IBackupFileUploader backupFileUploader
        )
        {
            _activeUploadRepository = activeUploadRepository;
            _backupApiService = backupApiService;
            _pathMapper = pathMapper;
            _webExceptionAnalyzer = webExceptionAnalyzer;
            _uploadRequestSizeService = uploadRequestSizeService;
            _backupFileUploader = backupFileUploader;
        }

        public void SetActiveUpload(BackupItem backupItem)
        {
            // The comparison is strict, so a file exactly one request in size is not tracked. For
            // example, with a 10 MB request size a 4 MB file leaves no record, while a 50 MB file
            // is saved.
            if (backupItem.SizeInBytes > _uploadRequestSizeService.GetAllowedUploadRequestSize().RequestSize)
            {
                _activeUploadRepository.Save(backupItem);
                _hasActiveUpload = true;
            }
        }

        public void RemoveActiveUpload()
        {
            if (_hasActiveUpload)
            {
                _activeUploadRepository.Delete();
                _hasActiveUpload = false;
            }
        }

        public async Task PrepareActiveUpload(List<BackupItem> backupList)
        {
            // Clears the offset and id first, so values from an earlier run cannot carry over when
            // no record or metadata is found below.
            ResetActiveUploadData();

            if (_activeUploadRepository.TryLoad() == false)
            {
                return;
            }

            var activeUploadingBackupItem = _activeUploadRepository.Item;

            // A 404 yields null, meaning nothing is on the server yet, and the list is left
            // untouched so the file uploads from the start.
            var metadataResponse = await TryGetItemMetadata(activeUploadingBackupItem.LocalPath);
            if (metadataResponse == null)
            {
                return;
            }

            var backupItem = backupList.FirstOrDefault(
                bi => bi.LocalPath == activeUploadingBackupItem.LocalPath
            );

            // The file is gone from the list, so the partial remote copy is queued for removal.
            // BackupExecutor includes DeletePartiallyUploaded in both of its delete sets.
            if (backupItem == null)
            {
                activeUploadingBackupItem.Action = BackupAction.DeletePartiallyUploaded;
                backupList.Add(activeUploadingBackupItem);
            } 
            else if (backupItem.Fingerprint == activeUploadingBackupItem.Fingerprint)
            {
                // Equal fingerprints mean the upload resumes at the server's size; for example, 30
                // MB of a 50 MB file resumes at byte 30 MB. If the fingerprints differ, nothing is
                // set and the item keeps its own action.
                _alreadyUploadedSizeInBytes = metadataResponse.Size;
                _activeUploadedPid = metadataResponse.Id;
                backupItem.Action = BackupAction.ContinueUpload;
            }
        }

        public async Task ContinueActiveUpload(CancellationToken ct, BackupItem backupItem)
        {
            await _backupFileUploader.UploadFileContent(ct, backupItem, _activeUploadedPid, _alreadyUploadedSizeInBytes);
            // PrepareActiveUpload never sets this flag, so it is forced here to make the following
            // RemoveActiveUpload delete the saved record.
            _hasActiveUpload = true;
            
            // If the upload throws, these calls are skipped and the record stays on disk for the
            // next run.
            ResetActiveUploadData();
            RemoveActiveUpload();
        }

        private async Task<GetMetadataResponse> TryGetItemMetadata(string localPath)
        {
            var remotePath = _pathMapper.LocalAbsoluteToRemoteRelative(localPath);

            try
            {
                // The metadata request uses the mapped remote path, with an empty string as the
                // first argument.
                var metadataResult = await _backupApiService
                    .ExecuteWithAccessTokenAsync(
                        new GetMetadata(string.Empty, remotePath)
                    );
                return metadataResult;
            }
            catch (WebException e) when (IsNotFoundWebException(e))
            {
                // Only 404 is swallowed; any other WebException propagates out of
                // PrepareActiveUpload.
                return null;
            }
        }

        private bool IsNotFoundWebException(WebException e)
        {
            var statusCode = _webExceptionAnalyzer.ExtractHttpStatusCode(e);
            return statusCode == HttpStatusCode.NotFound;
        }

        private void ResetActiveUploadData()
        {
            _alreadyUploadedSizeInBytes = 0;
            _activeUploadedPid = null;
        }

        public long GetAlreadyUploadedBytes()
        { 
            return _alreadyUploadedSizeInBytes;
        }
    }
}
