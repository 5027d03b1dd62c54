/*
 * Pairs the enabled state left pending by a team folder setup error with a continuation.
 */
namespace App.Core.Services.TeamFolderSyncSetupErrorRepository
{
    public class TeamFolderSyncSetupErrorState
    {
        public bool PendingIsEnabledState { get; set; }
        public IChangeTeamFolderStateContinuation Continuation { get; set; }
    }
}
