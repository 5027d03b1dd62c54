/*
 * Checks before a backup whether the user's storage has room for it. Space information is
 * refreshed first and then read. The bytes the new backup needs are reduced by the bytes already
 * recorded in the remote backup metadata. If the available space is smaller than that, an
 * InsufficientStorage error is recorded and an ApiException is thrown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.ErrorHandling;
using App.Core.Services;
using Common.Enumerations;
using Core.API;

namespace App.Core.BackupAndRestore;

public class StorageSpaceTester : IStorageSpaceTester
{
    private readonly IUserSpaceService _userSpaceService;
    private readonly IBackupSettingsJson _backupSettingsJson;
    private readonly IErrorController _errorController;
    private readonly IActiveUploadManager _activeUploadManager;
    private readonly IRemoteBackupJson _remoteBackupJson;

    public StorageSpaceTester(IRemoteBackupJson remoteBackupJson, IUserSpaceService userSpaceService,
            IBackupSettingsJson backupSettingsJson,
            IErrorController errorController, IActiveUploadManager activeUploadManager)
    {
        _userSpaceService = userSpaceService;
        _backupSettingsJson = backupSettingsJson;
        _errorController = errorController;
        _activeUploadManager = activeUploadManager;
        _remoteBackupJson = remoteBackupJson;
    }

    public async Task CheckAvailableSpace(List<BackupItem> backupItems)
    {
        await _userSpaceService.UpdateAllUsersSpaceInformation();
        var availableSpaceInBytes = _userSpaceService.GetAvailableSpace();

        var newBackupRequiredSpace = CalculateNewBackupRequiredSpace(backupItems);
        var alreadyBackedUpBytes = _remoteBackupJson.GetFilesMetaData().Bytes;
        // Example: items total 500 bytes with 100 already uploaded, giving 400 required; remote
        // metadata holds 150, so 250 is needed. Available space of 200 throws, while 250 passes
        // because the comparison is strict.
        if (availableSpaceInBytes < newBackupRequiredSpace - alreadyBackedUpBytes)
        {
            // An empty path is passed because this error is not tied to a single file.
            _errorController.AddBackupError(OperationExecutionError.InsufficientStorage, string.Empty);
            throw new ApiException { ApiError = ApiErrorState.InsufficientStorage };
        }
    }

    /// <summary>
    /// When deleted files are removed from the backup, items with Delete or DeletePartiallyUploaded
    /// actions are left out of the sum. In both cases the bytes already uploaded by active uploads
    /// are subtracted, so the result can be zero or negative.
    /// </summary>
    public long CalculateNewBackupRequiredSpace(List<BackupItem> backupItems)
    {
        if (_backupSettingsJson.RemoveDeletedFilesInBackup)
        {
            return backupItems.Where(i => i.Action != BackupAction.Delete && i.Action != BackupAction.DeletePartiallyUploaded).Sum(i => i.SizeInBytes) - _activeUploadManager.GetAlreadyUploadedBytes();
        }
        
        return backupItems.Sum(i => i.SizeInBytes) - _activeUploadManager.GetAlreadyUploadedBytes();
    }
}
