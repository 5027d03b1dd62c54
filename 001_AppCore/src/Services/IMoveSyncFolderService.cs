/*
 * ExecuteSyncFolderMove takes a new path and returns a SyncFolderMoveState; progress arrives
 * through a ProgressChanged event.
 */
using Common.Enumerations;

namespace App.Core.Services
{
    public interface IMoveSyncFolderService
    {
        SyncFolderMoveState ExecuteSyncFolderMove(string newPath);
        void HandleMoveProcess(string newPath);

        event ProgressChanged OnProgressChanged;
    }
}
