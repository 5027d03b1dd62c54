/*
 * Handles a UI request to move the sync folder under a newly chosen parent directory, and reports
 * the resulting path back to the UI. Execute builds the target path and, only while the sync
 * process connection is up, hands it to MoveSyncFolder. MoveSyncFolder validates the move, checks
 * each existing file and folder for a path that would become too long, and then either runs the
 * move or shows an error notification. The move runs with sync disabled and the downloads folder
 * unlocked, and the downloads folder is locked again afterwards even if the move throws. The UI
 * always gets a SyncFolderMoveResult message carrying either the new path or the unchanged one.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.IPC;
using App.Core.Services;
using Common.Adapter;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Common.Services.AppService;
using Core.Sync;
using Hub.Common;
using static Hub.Common.HubMessageNames;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Storage;

public class MoveSyncFolderAction : IHubAction
{
    private readonly IMoveSyncFolderService    _moveSyncFolderService;
    private readonly IAppToSyncCommunicator    _appToSyncCommunicator;
    private readonly ISyncFolderService        _syncFolderService;
    private readonly ISyncFolder               _syncFolder;
    private readonly IPathAdjuster             _pathAdjuster;
    private readonly IPathValidationRuleFactory _validationRuleFactory;
    private readonly IDirectory                _directory;
    private readonly IAppService               _appService;
    private readonly IDownloadsFolderService   _downloadsFolderService;
    private readonly IPath                     _path;
    private readonly ILogger                   _logger;
    private readonly ISyncFolderMoverErrorNotification _syncFolderMoverErrorNotification;

    public MoveSyncFolderAction (IMoveSyncFolderService moveSyncFolderService, IAppToSyncCommunicator appToSyncCommunicator,
                                 ISyncFolderService syncFolderService, IPathAdjuster pathAdjuster,
                                 IPathValidationRuleFactory validationRuleFactory, IDirectory directory,
                                 IAppService appService, IDownloadsFolderService downloadsFolderService, IPath path,
                                 ILogger logger, ISyncFolderMoverErrorNotification syncFolderMoverErrorNotification, ISyncFolder syncFolder)
    {
        _moveSyncFolderService = moveSyncFolderService;
        _appToSyncCommunicator = appToSyncCommunicator;
        _syncFolderService = syncFolderService;
        _pathAdjuster = pathAdjuster;
        _validationRuleFactory = validationRuleFactory;
        _directory = directory;
        _appService = appService;
        _downloadsFolderService = downloadsFolderService;
        _path = path;
        _logger = logger;
        _syncFolderMoverErrorNotification = syncFolderMoverErrorNotification;
        _syncFolder = syncFolder;
    }

    public async Task Execute (HubActionChannel channel)
    {
        var message = channel.GetMessageData<SyncFolderPathData>();
        var currentSyncFolderPath = _syncFolder.SyncFolderPath;
        // Defaults to the current path, so when the connection is down the UI is told that nothing
        // moved.
        var responseMessage = new SyncFolderPathData
        {
            SyncFolderPath = currentSyncFolderPath
        };
        if (_appToSyncCommunicator.IsConnectionEstablished)
        {
            // The UI sends the new parent directory, and appending the app's sync folder name
            // keeps the folder's own name: a chosen parent P becomes P joined with that name.
            var newSyncFolderPath = _path.Combine(message.SyncFolderPath, _appService.SyncFolderName);
            responseMessage = MoveSyncFolder(currentSyncFolderPath, newSyncFolderPath);
        }
        else
        {
            _logger.Warn("Action MoveSyncFolderAction called with Closed A2SCommunicator. This should not happen.");
        }
        await channel.Send(App2Ui.SyncFolderMoveResult, responseMessage);
    }

    private SyncFolderPathData MoveSyncFolder (string currentSyncFolderPath, string newSyncFolderPath)
    {
        var syncFolderMoveItem = CreateSyncFolderMoveItem(currentSyncFolderPath, newSyncFolderPath);
        // MoveIsPossible is decided by SyncFolderMoveItem from the validation result and the
        // path-too-long flag built in CreateSyncFolderMoveItem.
        if (syncFolderMoveItem.MoveIsPossible)
        {
            ExecuteSyncFolderMove(syncFolderMoveItem.Path);
        }
        else
        {
            _syncFolderMoverErrorNotification.ShowMessageForSyncFolderMoveState(syncFolderMoveItem);
        }

        var syncFolderPathData = new SyncFolderPathData();
        // The reported path depends only on MoveIsPossible: it is the move item's Path when the
        // move is allowed, otherwise the unchanged current path. It does not reflect whether
        // ExecuteSyncFolderMove returned early.
        syncFolderPathData.SyncFolderPath = syncFolderMoveItem switch
                                            {
                                                {MoveIsPossible: true}  => syncFolderMoveItem.Path,
                                                {MoveIsPossible: false} => currentSyncFolderPath
                                            };
        return syncFolderPathData;
    }

    private void ExecuteSyncFolderMove (string syncFolderPath)
    {
        // If sync cannot be disabled, the move is skipped without any notification and the
        // downloads folder is left untouched.
        if (!_appToSyncCommunicator.DisableSync())
        {
            return;
        }
        
        // Unlocking happens only after sync is disabled, and the finally block re-locks the
        // downloads folder whether HandleMoveProcess completes or throws.
        try
        {   
            _downloadsFolderService.UnlockDownloadsFolder(_syncFolder);
            _moveSyncFolderService.HandleMoveProcess(syncFolderPath);
        }
        finally
        {
            _downloadsFolderService.LockDownloadsFolder(_syncFolder);
        }
    }

    private SyncFolderMoveItem CreateSyncFolderMoveItem (string currentSyncFolderPath, string newSyncFolderPath)
    {
        var syncFolderValidateResult = _syncFolderService.ValidateSyncFolderMove(currentSyncFolderPath, newSyncFolderPath);
        // Lengths are checked against the path chosen by validation (SelectedPath), not against
        // the raw requested path.
        var pathTooLong = ContainsPathTooLongAfterMove(currentSyncFolderPath, syncFolderValidateResult.SelectedPath);
        var syncFolderMoveItem = new SyncFolderMoveItem(syncFolderValidateResult, pathTooLong);
        return syncFolderMoveItem;
    }

    private bool ContainsPathTooLongAfterMove (string currentSyncFolderPath, string newSyncFolderPath)
    {
        var folderPaths = _directory.GetAllFolderPathsOfCurrentSyncFolder(currentSyncFolderPath);
        var filePaths = _directory.GetAllFilePathsOfCurrentSyncFolder(currentSyncFolderPath);
        // Folders are checked before files, and the || stops at the first hit, so files are not
        // scanned once a folder path is already too long.
        return ContainsPathTooLong(folderPaths, newSyncFolderPath, true) ||
               ContainsPathTooLong(filePaths, newSyncFolderPath, false);
    }

    private bool ContainsPathTooLong (IEnumerable<string> fileSystemPaths, string newSyncFolderPath, bool isFolder)
    {
        // Any stops at the first entry whose relocated path fails the length rule; an empty
        // sequence gives false.
        return fileSystemPaths.Any(fileSystemPath => ContainsPathTooLong(fileSystemPath, newSyncFolderPath, isFolder));
    }

    private bool ContainsPathTooLong (string fileSystemPath, string newSyncFolderPath, bool isFolder)
    {
        // Each existing entry is remapped onto the new sync folder and validated as a local
        // member, either folder or file per isFolder. Only the PathTooLong error counts here;
        // other validation errors are ignored.
        var pathForNewFolder = _pathAdjuster.GetPathForNewFolder(fileSystemPath, newSyncFolderPath);
        var rule = _validationRuleFactory.GetPathValidationRule(new LocalMember {IsFolder = isFolder}, pathForNewFolder);
        var result = rule.Validate();
        return result.ValidationErrors.Contains(OperationExecutionError.PathTooLong);
    }
}
