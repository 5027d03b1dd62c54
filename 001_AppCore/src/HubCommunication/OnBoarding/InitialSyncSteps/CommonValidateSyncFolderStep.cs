/*
 * Checks that the chosen sync folder can hold the user's selection, then either continues to
 * saving or records why setup cannot start. A calculation strategy is picked from the team-folder
 * flag, the selective-sync flag and the nodes themselves. That strategy turns the nodes into a
 * required size, which the sync folder service validates against the new path. On failure nothing
 * further runs in this branch: the response is marked as not startable and the tree view cache is
 * rolled back.
 */
using App.Core.HubCommunication.Synchronization;
using App.Core.HubCommunication.Synchronization.FileTree.SyncSpaceCalculation;
using App.Core.Services;
using Hub.Common.MessageData;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps
{
    public class CommonValidateSyncFolderStep(
        ISyncSpaceCalculationStrategyProvider syncSpaceCalculationStrategyProvider,
        ISyncFolderService syncFolderService,
        ITreeViewCache treeViewCache) : IInitialSyncStep
    {
        private readonly ISyncSpaceCalculationStrategyProvider _syncSpaceCalculationStrategyProvider = syncSpaceCalculationStrategyProvider;
        private readonly ISyncFolderService _syncFolderService = syncFolderService;
        private readonly ITreeViewCache _treeViewCache = treeViewCache;

        public async Task Execute(InitialSyncContext context)
        {
            var validateResult = ValidateSyncFolderForInitialSync(context.FinalSelectiveSyncNodes, context);

            if (validateResult.IsSuccess)
            {
                await context.Factory.CreateSaveSyncFolderStep().Execute(context);
            }
            else
            {
                var validationErrorData = CreateResponseDataForError(validateResult);
                // Records the failure in the context, which also sets CanStartInitialSync to false
                // in the response the action sends.
                context.SetValidationErrorData(validationErrorData);
                // Restores the tree view as it was saved at the start of the pipeline, so the UI
                // does not keep selections from a setup that was rejected.
                _treeViewCache.ResetToSavedCache();
            }
        }

        private SyncFolderValidateResult ValidateSyncFolderForInitialSync(List<TreeViewNode> selectiveSyncNodes, InitialSyncContext context)
        {
            // The node list passed here is the one already filtered of multifolder entries by
            // SetUpInitialSyncAction, so those entries do not count toward the space needed.
            var strategy = _syncSpaceCalculationStrategyProvider.GetStrategy(context.IsTeamFolderSyncEnabled, context.IsSelectiveSyncActive, selectiveSyncNodes);
            var diskSpaceNeeded = strategy.GetSizeOfSelectedNodes(selectiveSyncNodes);
            return _syncFolderService.ValidateSyncFolderOnInitialSync(context.NewSyncFolderPath, diskSpaceNeeded);
        }

        private static ValidationErrorData CreateResponseDataForError(SyncFolderValidateResult validateResult)
        {
            // The validation state travels to the UI as its enum name, together with the required
            // space reported by the validation.
            return new ValidationErrorData { RequiredDiskSpace = validateResult.RequiredDiskSpace, ValidationResultId = validateResult.State.ToString() };
        }
    }
}
