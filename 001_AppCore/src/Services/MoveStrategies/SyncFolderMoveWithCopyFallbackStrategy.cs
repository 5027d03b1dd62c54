/*
 * Tries a normal move of the sync folder and, when the result is neither Success nor
 * IdenticalPath, copies the same paths instead with a copy strategy from the selector.
 */
using Common.Enumerations;

namespace App.Core.Services.MoveStrategies
{
    public class SyncFolderMoveWithCopyFallbackStrategy : ISyncFolderMoveStrategy
    {
        private readonly ISyncFolderMoveStrategySelector _strategySelector;
        private readonly ISyncFolderService _syncFolderService;

        public SyncFolderMoveWithCopyFallbackStrategy(ISyncFolderService syncFolderService, ISyncFolderMoveStrategySelector strategySelector)
        {
            _syncFolderService = syncFolderService;
            _strategySelector = strategySelector;
        }

        public SyncFolderMoveState Execute(string oldPath, string newPath)
        {
            var moveOp = _syncFolderService.Move(oldPath, newPath);

            if (ShouldFallbackToCopy(moveOp.SyncFolderMoveState))
            {
                // The copy's result replaces the move's result, so the caller never sees which
                // move failure started the fallback.
                return _strategySelector.CreateCopyStrategy().Execute(oldPath, newPath);
            }

            return moveOp.SyncFolderMoveState;
        }

        private static bool ShouldFallbackToCopy(SyncFolderMoveState moveResult)
        {
            // IdenticalPath counts as done, so moving a folder onto itself never starts a copy.
            return moveResult != SyncFolderMoveState.Success && moveResult != SyncFolderMoveState.IdenticalPath;
        }
    }
}
