/*
 * Tracks team-folder sync as a state machine. InitState seeds the state from whether sync is
 * enabled. EnableTeamfolder, DisableTeamfolder and ResumeAfterError each wrap a change delegate
 * and return TeamFolderSyncData. Errors are stored with SetError and read back with PopError.
 */
using System;
using System.Threading.Tasks;
using Hub.Common.MessageData;

namespace App.Core.Services.TeamFolderSyncSetupErrorRepository;

public interface ITeamFolderSyncStateMachine
{
    void InitState(bool isEnabled);

    TeamFolderExecutionState ExecutionState { get; }

    void SetError(TeamFolderSyncSetupErrorState setupErrorState);

    TeamFolderSyncSetupErrorState PopError();

    Task<TeamFolderSyncData> EnableTeamfolder(Func<Task> changeFunc);

    Task<TeamFolderSyncData> DisableTeamfolder(Func<Task> changeFunc);

    Task<TeamFolderSyncData> ResumeAfterError(Func<Task> changeFunc);
}

/// <summary>
/// Idle is the first member, value zero, so it is also the value of an unset field.
/// </summary>
public enum TeamFolderExecutionState
{
    Idle,
    IsEnabling,
    IsDisabling,
    HasErrorWhileEnabling,
    HasErrorWhileDisabling,
    Enabled,
    Disabled
}
