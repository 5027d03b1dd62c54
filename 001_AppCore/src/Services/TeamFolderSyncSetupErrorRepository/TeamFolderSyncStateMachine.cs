/*
 * Tracks whether team-folder sync is enabled, changing or stopped by an error, and lets only one
 * enable or disable run at a time. EnableTeamfolder and DisableTeamfolder first call
 * EvaluateState. Under a lock, EvaluateState either returns a ready answer (target already
 * reached, a change already running, or an unresolved error) or moves the state to IsEnabling or
 * IsDisabling. Only then is ChangeTeamFolderSyncState awaited, and its result sets the final
 * state. SetError stores error details, PopError hands them back and moves the state back to its
 * value before the change, and ResumeAfterError then retries.
 */
using App.Core.HubCommunication.Synchronization;
using Hub.Common.MessageData;
using System;
using System.Threading.Tasks;

#nullable enable
namespace App.Core.Services.TeamFolderSyncSetupErrorRepository;

public class TeamFolderSyncStateMachine : ITeamFolderSyncStateMachine
{
    /// <summary>
    /// Only the latest error is kept: SetError overwrites it and PopError clears it.
    /// </summary>
    private TeamFolderSyncSetupErrorState? _errorState;
    private readonly object _teamFolderSyncControllerLock = new();
    private readonly ITeamFolderStructureCreation _teamFolderStructureCreation;

    public TeamFolderSyncStateMachine(ITeamFolderStructureCreation teamFolderStructureCreation)
    {
        _teamFolderStructureCreation = teamFolderStructureCreation;
    }

    public void InitState(bool isEnabled)
    {
        ExecutionState = isEnabled ? TeamFolderExecutionState.Enabled : TeamFolderExecutionState.Disabled;
    }

    public TeamFolderExecutionState ExecutionState { get; private set; }

    public void SetError(TeamFolderSyncSetupErrorState errorState)
    {
        // Only a change in progress turns into an error state; in any other state the details are
        // stored and the state stays as it is.
        ExecutionState = ExecutionState switch
        {
            TeamFolderExecutionState.IsEnabling => TeamFolderExecutionState.HasErrorWhileEnabling,
            TeamFolderExecutionState.IsDisabling => TeamFolderExecutionState.HasErrorWhileDisabling,
            _ => ExecutionState
        };

        _errorState = errorState;
    }

    public TeamFolderSyncSetupErrorState? PopError()
    {
        // Example: HasErrorWhileEnabling becomes Disabled, so a later ResumeAfterError tries to
        // enable again.
        ExecutionState = ExecutionState switch
        {
            TeamFolderExecutionState.HasErrorWhileEnabling => TeamFolderExecutionState.Disabled,
            TeamFolderExecutionState.HasErrorWhileDisabling => TeamFolderExecutionState.Enabled,
            _ => ExecutionState
        };

        var errorState = _errorState;
        _errorState = null;

        return errorState;
    }

    public async Task<TeamFolderSyncData> EnableTeamfolder(Func<Task> changeFunc)
    {
        if (!EvaluateState(TeamFolderExecutionState.Enabled, out var result))
        {
            return result!;
        }

        var changeTeamFolderSyncState = await _teamFolderStructureCreation.ChangeTeamFolderSyncState(true, changeFunc);

        // If the result is neither an error nor active, the state stays IsEnabling and later calls
        // get AlreadyExecuting.
        if (changeTeamFolderSyncState.HasError)
        {
            ExecutionState = TeamFolderExecutionState.HasErrorWhileEnabling;
        }
        else if (changeTeamFolderSyncState.IsActive)
        {
            ExecutionState = TeamFolderExecutionState.Enabled;
        }

        return changeTeamFolderSyncState;
    }

    public async Task<TeamFolderSyncData> DisableTeamfolder(Func<Task> changeFunc)
    {
        if (!EvaluateState(TeamFolderExecutionState.Disabled, out var result))
        {
            return result!;
        }

        var changeTeamFolderSyncState = await _teamFolderStructureCreation.ChangeTeamFolderSyncState(false, changeFunc);

        if (changeTeamFolderSyncState.HasError)
        {
            ExecutionState = TeamFolderExecutionState.HasErrorWhileDisabling;
        }
        else if (!changeTeamFolderSyncState.IsActive)
        {
            ExecutionState = TeamFolderExecutionState.Disabled;
        }

        return changeTeamFolderSyncState;
    }

    public async Task<TeamFolderSyncData> ResumeAfterError(Func<Task> changeFunc)
    {
        // Only Disabled leads to enabling; every other state, including Enabled, goes to
        // DisableTeamfolder.
        if (ExecutionState == TeamFolderExecutionState.Disabled)
        {
            return await EnableTeamfolder(changeFunc);
        }

        return await DisableTeamfolder(changeFunc);
    }

    private bool EvaluateState(TeamFolderExecutionState targetState, out TeamFolderSyncData? enableTeamfolder)
    {
        lock (_teamFolderSyncControllerLock)
        {
            // Asking for the current state returns a finished result without running the change
            // function.
            if (ExecutionState == targetState)
            {
                // IsActive matches the target already reached.
                enableTeamfolder = new TeamFolderSyncData { IsActive = targetState == TeamFolderExecutionState.Enabled, HasError = false, AlreadyExecuting = false };
                return false;
            }

            switch (ExecutionState)
            {
                // A change already running turns the request away with AlreadyExecuting, without
                // waiting.
                case TeamFolderExecutionState.IsEnabling:
                case TeamFolderExecutionState.IsDisabling:
                    enableTeamfolder = new TeamFolderSyncData { IsActive = false, HasError = false, AlreadyExecuting = true };
                    return false;
                // An unresolved error blocks new changes until PopError moves the state back to
                // Enabled or Disabled.
                case TeamFolderExecutionState.HasErrorWhileEnabling:
                case TeamFolderExecutionState.HasErrorWhileDisabling:
                    enableTeamfolder = new TeamFolderSyncData { IsActive = false, HasError = true, AlreadyExecuting = false };
                    return false;
            }

            // Claiming the transitional state inside the lock lets only one caller go on to the
            // change function.
            ExecutionState = targetState == TeamFolderExecutionState.Enabled ? TeamFolderExecutionState.IsEnabling : TeamFolderExecutionState.IsDisabling;
            enableTeamfolder = null;
            return true;
        }
    }
}
