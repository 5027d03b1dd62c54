/*
 * Runs one backup pass over a list of BackupItem actions. Execute checks storage space and builds
 * progress totals, then commits all deletions as one batch and initializes the remote files
 * offset. After that it resumes the ContinueUpload item, if any, and creates or updates the rest
 * in local-path order. Upload chunk events and per-file completion both update _progress, so it
 * must exist before any chunk is reported. Cancellation is checked before and after each item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.Upload;
using Common.Enumerations.Helper;

namespace App.Core.BackupAndRestore
{
    public class BackupExecutor : IBackupExecutor
    {
        private readonly IBackupItemExecutor _backupItemExecutor;
        private readonly IBackupSettingsJson _backupSettingsJson;
        private readonly IBackupProgress _backupProgress;
        private readonly IStorageSpaceTester _storageSpaceTester;
        private readonly IActiveUploadManager _activeUploadManager;
        private readonly IRemoteFilesJson _remoteFilesJson;
        /// <summary>
        /// Replaced on every Execute and holds file and byte counts; it is null until the first
        /// Execute.
        /// </summary>
        private BackupAndRestoreProgressItem _progress;

        public BackupExecutor(
            IBackupItemExecutor backupItemExecutor,
            IBackupSettingsJson backupSettingsJson,
            IBackupUploadProgress backupUploadProgress,
            IBackupProgress backupProgress,
            IStorageSpaceTester storageSpaceTester,
            IActiveUploadManager activeUploadManager,
            IRemoteFilesJson remoteFilesJson
        )
        {
            _backupItemExecutor = backupItemExecutor;
            _backupSettingsJson = backupSettingsJson;
            _backupProgress = backupProgress;
            _storageSpaceTester = storageSpaceTester;
            _activeUploadManager = activeUploadManager;
            _remoteFilesJson = remoteFilesJson;

            // Subscribed once for the executor's lifetime; every reported chunk adds to
            // CurrentBytes and reports again.
            backupUploadProgress.ProgressChanged += OnBackupUploadProgressProgressChanged;
        }

        private void OnBackupUploadProgressProgressChanged(object sender, int uploadedChunkSize)
        {
            // Relies on InitializeProgress having created _progress before uploads start.
            _progress.CurrentBytes += uploadedChunkSize;
            ReportProgress();
        }

        public async Task Execute(List<BackupItem> backupItems, CancellationToken ct)
        {
            // Runs first, before any progress, deletion or upload.
            await CheckAvailableSpace(backupItems);

            InitializeProgress(backupItems);
            ReportProgress();

            // A deferred LINQ sequence that is evaluated again in DeleteItems and in
            // FilterBackupItems, so the current actions are read each time.
            var orderedBackupItems = backupItems.OrderBy(i => i.LocalPath);

            await DeleteItems(ct, orderedBackupItems);

            // Called after deletions are committed and before any item is uploaded.
            _remoteFilesJson.InitializeFilesOffset();

            // The resumed item goes first. ContinueUpload is not in the Create/Update filter, so
            // it is not processed a second time.
            await ProcessContinueItem(backupItems, ct);

            var backupItemsToCreateOrUpdate = FilterBackupItems(orderedBackupItems);
            foreach (var item in backupItemsToCreateOrUpdate)
            {
                // Items run one after another, each awaited before the next starts.
                await ProcessItem(item, ct);
            }

            ReportFinalProgress();
        }

        private async Task ProcessItem(BackupItem item, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            await _backupItemExecutor.Execute(ct, item);

            // A file counts as done only when the item executor returns without a cancellation
            // request.
            ct.ThrowIfCancellationRequested();
            // Folders are executed but not counted, matching TotalFiles, which counts files only.
            if (item.FileSystemType == FileSystemType.File)
            {
                _progress.CurrentFiles++;
                ReportProgress();
            }
        }

        private async Task ProcessContinueItem(List<BackupItem> backupItems, CancellationToken ct)
        {
            // Only the first ContinueUpload item is taken.
            var continueUploadItem = backupItems.FirstOrDefault(backupItem => backupItem.Action == BackupAction.ContinueUpload);

            if (continueUploadItem == null)
            {
                return;
            }

            await ProcessItem(continueUploadItem, ct);
        }

        private static IEnumerable<BackupItem> FilterBackupItems(IOrderedEnumerable<BackupItem> orderedBackupItems)
        {
            var backupItemsToCreateOrUpdate = orderedBackupItems.Where(
                i => i.Action.In(BackupAction.Create, BackupAction.Update)
            );

            return backupItemsToCreateOrUpdate;
        }

        private async Task CheckAvailableSpace(List<BackupItem> backupItems)
        {
            await _storageSpaceTester.CheckAvailableSpace(backupItems);
        }

        private void ReportFinalProgress()
        {
            ReportProgress();
        }

        private void InitializeProgress(List<BackupItem> backupItems)
        {
            _progress = new BackupAndRestoreProgressItem();
            var filesToUpload = backupItems.Where(
                item => item.Action.In(BackupAction.Create, BackupAction.Update, BackupAction.ContinueUpload)
                        && item.FileSystemType == FileSystemType.File
                )
                .ToList();
            _progress.TotalFiles = filesToUpload.Count;
            // Bytes already on the server are subtracted, so totals cover only what remains. For
            // example, files of 50 MB and 20 MB with 30 MB already uploaded give 40 MB. This needs
            // PrepareActiveUpload to have run before Execute.
            _progress.TotalBytes = filesToUpload.Sum(item => item.SizeInBytes) - _activeUploadManager.GetAlreadyUploadedBytes();
        }

        private void ReportProgress()
        {
            _backupProgress.Report(_progress);
        }

        private async Task DeleteItems(CancellationToken ct, IOrderedEnumerable<BackupItem> orderedBackupItems)
        {
            // Skips CommitDeletes entirely when no item was staged.
            bool anyItemToBeDeleted = false;
            var itemsToDelete = GetToBeDeletedItems(orderedBackupItems);
            foreach (var item in itemsToDelete)
            {
                ct.ThrowIfCancellationRequested();

                // Deletes are only staged per item, then sent together by one CommitDeletes.
                _backupItemExecutor.PrepareDeletion(item);
                anyItemToBeDeleted = true;
            }

            if(anyItemToBeDeleted)
            {
                await _backupItemExecutor.CommitDeletes();
            }
        }

        private IEnumerable<BackupItem> GetToBeDeletedItems(IOrderedEnumerable<BackupItem> orderedBackupItems)
        {
            // With RemoveDeletedFilesInBackup on, Delete items are removed remotely as well.
            // Otherwise only Update and DeletePartiallyUploaded items are deleted.
            return _backupSettingsJson.RemoveDeletedFilesInBackup ? DeleteExistingAndDeleteNonExisting(orderedBackupItems) : DeleteOnlyNonExisting(orderedBackupItems);
        }

        private IEnumerable<BackupItem> DeleteOnlyNonExisting(IOrderedEnumerable<BackupItem> orderedBackupItems)
        {
            var backupItemsToDeleteOnly = orderedBackupItems.Where(
                i => i.Action.In(BackupAction.Update, BackupAction.DeletePartiallyUploaded)
            );
            return backupItemsToDeleteOnly;
        }

        private IEnumerable<BackupItem> DeleteExistingAndDeleteNonExisting(IOrderedEnumerable<BackupItem> orderedBackupItems)
        {
            var backupItemsToDeleteExisting = orderedBackupItems.Where(
                        i => i.Action.In(BackupAction.Delete, BackupAction.Update, BackupAction.DeletePartiallyUploaded)
                    );
            return backupItemsToDeleteExisting;
        }
    }
}
