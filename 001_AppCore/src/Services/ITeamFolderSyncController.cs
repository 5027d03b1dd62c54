using System.Threading.Tasks;

namespace App.Core.Services;

/// <summary>
/// Turns team-folder sync on or off asynchronously and resumes a change from a saved error state.
/// It also records that the user acknowledged a failed state change.
/// </summary>
public interface ITeamFolderSyncController
{
    Task ChangeTeamFolderSyncEnabledStateAsync(bool isTeamFolderSyncEnabled);

    Task ResumeChangeTeamFolderSyncEnabledStateAsync(TeamFolderSyncSetupErrorRepository.TeamFolderSyncSetupErrorState errorState);

    void UserAcknowledgedTeamFolderSyncStateChangeFailed();
}
