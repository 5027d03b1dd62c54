/*
 * Moves the existing sync folder content to the new path, reports any failure to the UI, and
 * always continues with the save step.
 */
using App.Core.Services;
using Common.Enumerations;
using Hub.Common.MessageData;
using System.Threading.Tasks;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps
{
    public class MoveSyncFolderContentStep(IMoveSyncFolderService moveSyncFolderService) : IInitialSyncStep
    {
        private readonly IMoveSyncFolderService _moveSyncFolderService = moveSyncFolderService;

        public async Task Execute(InitialSyncContext context)
        {
            // Captured before the move, so the error report names the folder the content was meant
            // to leave.
            var oldSyncFolderPath = context.OldSyncFolderPath;
            var syncFolderMoveState = _moveSyncFolderService.ExecuteSyncFolderMove(context.NewSyncFolderPath);

            // Any state other than Success counts as a failure. On success no move result is
            // attached, so the response keeps whatever SyncFolderMoveResult it already had.
            if (SyncFolderCouldNotBeMoved(syncFolderMoveState))
            {
                var syncFolderMoveResult = CreateResponseDataForError(syncFolderMoveState, oldSyncFolderPath);
                context.SetSyncFolderMoveResult(syncFolderMoveResult);
            }

            // Runs whether or not the move succeeded.
            await context.Factory.CreateSaveSyncFolderStep().Execute(context);
        }

        private static SyncFolderMoveResult CreateResponseDataForError(SyncFolderMoveState syncFolderMoveState, string oldSyncFolderPath)
        {
            return new SyncFolderMoveResult { OldSyncFolderPath = oldSyncFolderPath, SyncFolderMoveState = syncFolderMoveState.ToString() };
        }

        private static bool SyncFolderCouldNotBeMoved(SyncFolderMoveState syncFolderMoveState)
        {
            return syncFolderMoveState != SyncFolderMoveState.Success;
        }
    }
}
