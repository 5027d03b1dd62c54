/*
 * Validates moving the sync folder to a new location during initial sync, then either continues
 * with the content move or records a validation error. Besides the sync folder service's own
 * check, every folder and file path below the old sync folder is mapped to its path under the new
 * folder and tested against the path validation rules. One path reported as too long overrides the
 * state to PathTooLong. On error, the tree view cache is reset to its saved state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Core.HubCommunication.Synchronization;
using App.Core.Services;
using Common.Adapter;
using Common.DB.Models;
using Common.Enumerations;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps;

public class MoveValidateSyncFolderStep : IInitialSyncStep
{
    private readonly ISyncFolderService _syncFolderService;
    private readonly ITreeViewCache _treeViewCache;
    private readonly IDirectory _directory;
    private readonly IPathAdjuster _pathAdjuster;
    private readonly IPathValidationRuleFactory _validationRuleFactory;

    public MoveValidateSyncFolderStep(ISyncFolderService syncFolderService, ITreeViewCache treeViewCache, IDirectory directory, IPathAdjuster pathAdjuster, IPathValidationRuleFactory validationRuleFactory)
    {
        _syncFolderService = syncFolderService;
        _treeViewCache = treeViewCache;
        _directory = directory;
        _pathAdjuster = pathAdjuster;
        _validationRuleFactory = validationRuleFactory;
    }

    public async Task Execute(InitialSyncContext context)
    {
        var validateResult = _syncFolderService.ValidateSyncFolderMove(context.OldSyncFolderPath, context.NewSyncFolderPath);
        // Runs even when the service check already failed, and a too-long path replaces whatever
        // state that check returned.
        if (ContainsPathTooLongAfterMove(context.OldSyncFolderPath, context.NewSyncFolderPath))
        {
            validateResult.State = SyncFolderValidateState.PathTooLong;
        }

        if (validateResult.IsSuccess)
        {
            // Chains to the content-move step, which continues with the same context.
            await context.Factory.CreateMoveSyncFolderContentStep().Execute(context);
        }
        else
        {
            var responseData = CreateResponseDataForError(validateResult);
            context.SetValidationErrorData(responseData);
            // Drops tree-view changes made since the last save by restoring the saved cache.
            _treeViewCache.ResetToSavedCache();
        }
    }

    private bool ContainsPathTooLongAfterMove(string currentSyncFolderPath, string newSyncFolderPath)
    {
        var folderPaths = _directory.GetAllFolderPathsOfCurrentSyncFolder(currentSyncFolderPath);
        var filePaths = _directory.GetAllFilePathsOfCurrentSyncFolder(currentSyncFolderPath);
        
        // Folders are checked first. The || skips the file scan once a folder path is too long,
        // and Any stops at the first hit.
        return ContainsPathTooLong(folderPaths, newSyncFolderPath, true) || ContainsPathTooLong(filePaths, newSyncFolderPath, false);
    }

    private bool ContainsPathTooLong(IEnumerable<string> fileSystemPaths, string newSyncFolderPath, bool isFolder)
    {
        var containsPathTooLong = fileSystemPaths.Any(fileSystemPath => ContainsPathTooLong(fileSystemPath, newSyncFolderPath, isFolder));
        return containsPathTooLong;
    }

    private bool ContainsPathTooLong(string fileSystemPath, string newSyncFolderPath, bool isFolder)
    {
        // The path adjuster gives the path the item would have under the new sync folder. A
        // LocalMember carrying only IsFolder lets the factory pick a folder or file rule for it.
        var newFilePath = _pathAdjuster.GetPathForNewFolder(fileSystemPath, newSyncFolderPath);
        var result = _validationRuleFactory.GetPathValidationRule(new LocalMember() { IsFolder = isFolder }, newFilePath).Validate();
        
        // Other validation errors are ignored here; only PathTooLong counts.
        return result.ValidationErrors.Contains(OperationExecutionError.PathTooLong);
    }

    private static ValidationErrorData CreateResponseDataForError(SyncFolderValidateResult validateResult)
    {
        // The enum member's name becomes the id; for example, the PathTooLong state yields
        // "PathTooLong".
        return new ValidationErrorData()
        {
            ValidationResultId = validateResult.State.ToString()
        };
    }
}
