/*
 * Moves the sync folder for the team-folder feature, or copies the remaining content with
 * overwrite, returning a change result.
 */
namespace App.Core.Services;

public interface ITeamfolderFeatureSyncFolderService
{
    TeamfolderChangeResult TeamfolderMove(string oldSyncFolderPath, string newSyncFolderPath);
    TeamfolderChangeResult CopyRemainingWithOverwrite(string oldSyncFolderPath, string newSyncFolderPath);
}
