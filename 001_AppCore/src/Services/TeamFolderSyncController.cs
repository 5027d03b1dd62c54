/*
 * Drives switching team folder synchronization on or off for the current user, either as a fresh
 * request or resumed from a saved error state. Both entry points build a context from the cached
 * user's sync folder path and alias, then hand it to the sync service's enable or disable path. A
 * recoverable failure is stored in the state machine with the pending target state and its
 * continuation, so a later resume can pick up from there. Every failure is rethrown to the caller,
 * and after success the sync process is asked to rebuild its data store, with IPC failures
 * ignored.
 */
using App.Core.App;
using App.Core.IPC;

using Common.Logging;
using Common.UserManagement;
using Core.IPC;
using System;
using System.Threading.Tasks;
using App.Core.Services.TeamFolderSyncSetupErrorRepository;

namespace App.Core.Services;

public class TeamFolderSyncController : ITeamFolderSyncController
{
	private readonly ITeamFolderSyncService _teamFolderSyncService;
	private readonly IAppToSyncCommunicator _appToSyncCommunicator;
	private readonly ITeamFolderSyncStateMachine _teamFolderSyncStateMachine;
	private readonly IUserCache _userCache;
	private readonly ILogger _logger;
	private readonly IAppHelperService _appHelperService;

	public TeamFolderSyncController(ITeamFolderSyncService teamFolderSyncService, IAppToSyncCommunicator appToSyncCommunicator,
		ITeamFolderSyncStateMachine teamFolderSyncStateMachine, IUserCache userCache, IAppHelperService appHelperService, ILogger logger)
	{
		_teamFolderSyncService = teamFolderSyncService;
		_appToSyncCommunicator = appToSyncCommunicator;
		_teamFolderSyncStateMachine = teamFolderSyncStateMachine;
		_userCache = userCache;
		_logger = logger;
		_appHelperService = appHelperService;
	}

	public async Task ChangeTeamFolderSyncEnabledStateAsync(bool isTeamFolderSyncEnabled)
	{
		ChangeTeamFolderStateContext stateContext = PrepareMoveContext(isTeamFolderSyncEnabled);
		await ChangeTeamFolderSyncEnabledStateInternalAsync(stateContext);
	}

	public async Task ResumeChangeTeamFolderSyncEnabledStateAsync(TeamFolderSyncSetupErrorState errorState)
	{
		// Resuming reuses the saved target state and continuation, so the service can skip the
		// database transaction that a continuation marks as done.
		ChangeTeamFolderStateContext stateContext = PrepareMoveContext(errorState.PendingIsEnabledState, errorState.Continuation);
		await ChangeTeamFolderSyncEnabledStateInternalAsync(stateContext);
	}

	private async Task ChangeTeamFolderSyncEnabledStateInternalAsync(ChangeTeamFolderStateContext stateContext)
	{
		try
		{
			if (stateContext.PendingTeamFolderSyncEnabledState)
			{
				await _teamFolderSyncService.EnableTeamFolderSyncAsync(stateContext);
			}
			else
			{
				await _teamFolderSyncService.DisableTeamFolderSyncAsync(stateContext);
			}
		}
		catch (TeamFolderSyncStateChangeException e)
		{
			if (e is RecoverableTeamFolderSyncStateChangeException moveFailedException)
			{
				SaveErrorState(stateContext.PendingTeamFolderSyncEnabledState, moveFailedException);
			}
			else
			{
				_logger.Error("Failed to change teamFolderSyncState because of unexpected reason: " + e.Message);
			}

			// Rethrows after recording or logging, so callers still see the failure and the
			// rebuild below is never reached on error.
			throw;
		}

		// A communication error while asking for the rebuild is swallowed, so the state change
		// still counts as completed.
		SwallowIpcError(_appToSyncCommunicator.RebuildSyncDataStore);
	}

	public void UserAcknowledgedTeamFolderSyncStateChangeFailed()
	{
		// Restarts the app through the helper service once the user has seen the failure.
		_appHelperService.RestartAppCleaned();
	}

	private void SaveErrorState(bool pendingIsEnabledState, RecoverableTeamFolderSyncStateChangeException moveFailedException)
	{
		_teamFolderSyncStateMachine.SetError(new TeamFolderSyncSetupErrorState()
		{
			PendingIsEnabledState = pendingIsEnabledState,
			Continuation = moveFailedException.Continuation
		});
	}

	private ChangeTeamFolderStateContext PrepareMoveContext(bool isTeamFolderSyncEnabled, IChangeTeamFolderStateContinuation? continuation = null)
	{
		// Requires a cached current user; its sync folder path and alias are copied into the
		// context.
		InMemoryUser user = _userCache.GetCurrentUser();

		return new ChangeTeamFolderStateContext
		{
			PendingTeamFolderSyncEnabledState = isTeamFolderSyncEnabled,
			SyncFolderPath = user.SyncFolderPath,
			Alias = user.Alias,
			ContinuationState = continuation
		};
	}

	/// <summary>
	/// Catches only IpcCommunicationException; any other exception from the action still
	/// propagates.
	/// </summary>
	private static void SwallowIpcError(Action action)
	{
		try
		{
			action();
		}
		catch (IpcCommunicationException)
		{}
	}
}
