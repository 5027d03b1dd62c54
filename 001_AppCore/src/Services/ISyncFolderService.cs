/*
 * Validates the sync folder at session start, before a move, and on initial sync against a
 * required size. It also moves the folder, returning a team-folder change result.
 */
using Common.Enumerations;

namespace App.Core.Services;

public interface ISyncFolderService
{
    SyncFolderState ValidateSyncFolderOnInitializeSession();
    SyncFolderValidateResult ValidateSyncFolderMove(string oldCacheFolderPath, string newSelectedPath);
    SyncFolderValidateResult ValidateSyncFolderOnInitialSync(string currentSyncFolderPath, long requiredSize);
    TeamfolderChangeResult Move(string oldSyncFolderPath, string newSyncFolderPath);
}
