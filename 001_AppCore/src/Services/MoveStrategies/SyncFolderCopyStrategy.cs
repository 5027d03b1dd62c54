/*
 * Moves a sync folder by copying it to a different drive, after asking the sync side to rebuild
 * its data store.
 */
using App.Core.IPC;
using Common.Enumerations;

namespace App.Core.Services.MoveStrategies
{
    public class SyncFolderCopyStrategy : ISyncFolderMoveStrategy
    {
        private readonly ISyncFolderCopier _syncFolderCopier;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;

        public SyncFolderCopyStrategy(ISyncFolderCopier syncFolderCopier, IAppToSyncCommunicator appToSyncCommunicator)
        {
            _syncFolderCopier = syncFolderCopier;
            _appToSyncCommunicator = appToSyncCommunicator;
        }

        public SyncFolderMoveState Execute(string oldPath, string newPath)
        {
            // The rebuild is requested before the copy starts; the copier's result is returned as
            // the move state.
            _appToSyncCommunicator.RebuildSyncDataStore();
            return _syncFolderCopier.CopySyncFolderToDifferentDrive(oldPath, newPath);
        }
    }
}
