/*
 * Carries out both directions of a team folder sync switch. Each path restarts Explorer, stores
 * the new flag for the current user, runs the database transaction unless resuming, moves the sync
 * folder into the matching layout, refreshes shortcuts and tells the UI the new state. Exceptions
 * of the state-change type pass through unchanged, and any other exception is wrapped in one, so
 * callers only need to catch that one type.
 */
using App.Core.HubCommunication;

using Common.Adapter;
using Common.Logging;
using Common.Services.ExplorerService;
using Common.Services.ShortcutService.ShortcutInformation;
using Common.UserManagement;

using Core.API;

using Hub.Common.MessageData;

using System;
using System.Threading.Tasks;

using IShortcutService = Common.Services.ShortcutService.IShortcutService;

namespace App.Core.Services;

public class TeamFolderSyncService : ITeamFolderSyncService
{
	private readonly IUserFromDatabaseService _userFromDatabaseService;
	private readonly IRootFolderMetaDataService _rootFolderMetaDataService;
	private readonly IProcessKiller _processKiller;
	private readonly ISyncFolderMover _syncFolderMover;
	private readonly IShortcutService _shortcutService;
	private readonly IShortcutCreationInformationService _shortcutCreationInformationService;
	private readonly ISyncDbToEnabledTeamFolderSyncTransaction _syncDbToEnabledTeamFolderSyncTransaction;
	private readonly ISyncDbToDisabledTeamFolderSyncTransaction _syncDbToDisabledTeamFolderSyncTransaction;
	private readonly IDirectory _directory;
	private readonly IAppToUiCommunicator _appToUiCommunicator;

	public TeamFolderSyncService(IUserFromDatabaseService userFromDatabaseService, IRootFolderMetaDataService rootFolderMetaDataService, IProcessKiller processKiller,
		ISyncFolderMover syncFolderMover, IShortcutService shortcutService, IShortcutCreationInformationService shortcutCreationInformationService,
		ISyncDbToEnabledTeamFolderSyncTransaction syncDbToEnabledTeamFolderSyncTransaction, ISyncDbToDisabledTeamFolderSyncTransaction syncDbToDisabledTeamFolderSyncTransaction,
		IDirectory directory, IAppToUiCommunicator appToUiCommunicator)
	{
		_userFromDatabaseService = userFromDatabaseService;
		_rootFolderMetaDataService = rootFolderMetaDataService;
		_processKiller = processKiller;
		_syncFolderMover = syncFolderMover;
		_shortcutService = shortcutService;
		_shortcutCreationInformationService = shortcutCreationInformationService;
		_syncDbToDisabledTeamFolderSyncTransaction = syncDbToDisabledTeamFolderSyncTransaction;
		_syncDbToEnabledTeamFolderSyncTransaction = syncDbToEnabledTeamFolderSyncTransaction;
		_directory = directory;
		_appToUiCommunicator = appToUiCommunicator;
	}

	public async Task EnableTeamFolderSyncAsync(ChangeTeamFolderStateContext stateContext)
	{
		try
		{
			_processKiller.RestartExplorer();
			// The enabled flag is stored before any move, so a failure later on leaves the
			// database already showing the new state.
			_userFromDatabaseService.UpdateIsTeamFolderSyncEnabledForCurrentUser(true);

			// A continuation skips the database transaction, so a resumed change does not run it a
			// second time.
			if (!stateContext.IsContinuation)
			{
				await _syncDbToEnabledTeamFolderSyncTransaction.Execute();
			}

			_syncFolderMover.MoveToEnabledTeamFolderSyncStructure(stateContext);
			// UpdateNewMember runs after the move on every path, resumed ones included.
			_syncDbToEnabledTeamFolderSyncTransaction.UpdateNewMember();

			_shortcutService.Update(_shortcutCreationInformationService.GetShortcutCreationInformation());

			await SendTeamFolderSyncUpdate(true);
		}
		catch (TeamFolderSyncStateChangeException)
		{
			// This is already the expected type, so it is rethrown as is and a recoverable subtype
			// keeps its continuation for the controller.
			throw;
		}
		catch (Exception e)
		{
			// Any other exception becomes the inner exception of a plain
			// TeamFolderSyncStateChangeException, which the controller logs as unexpected instead
			// of saving an error state.
			throw new TeamFolderSyncStateChangeException("Unexpected error while enabling public folder synchronization", e);
		}
	}

	public async Task DisableTeamFolderSyncAsync(ChangeTeamFolderStateContext stateContext)
	{
		try
		{
			_processKiller.RestartExplorer();
			_userFromDatabaseService.UpdateIsTeamFolderSyncEnabledForCurrentUser(false);

			// The alias folder metadata is fetched before the continuation check, so it is
			// requested even when the transaction it feeds is skipped.
			GetMetadataResponse aliasFolder = await _rootFolderMetaDataService.GetAliasFolder();

			if (!stateContext.IsContinuation)
			{
				_syncDbToDisabledTeamFolderSyncTransaction.Execute(aliasFolder);
			}

			// The move and the shortcut refresh are skipped when the sync folder path is missing
			// on disk; the UI update is still sent.
			if (SyncFolderExists(stateContext.SyncFolderPath))
			{
				_syncFolderMover.MoveToDisabledTeamFolderSyncStructure(stateContext);
				_shortcutService.Update(_shortcutCreationInformationService.GetShortcutCreationInformation());
			}

			await SendTeamFolderSyncUpdate(false);
		}
		catch (TeamFolderSyncStateChangeException)
		{
			throw;
		}
		catch (Exception e)
		{
			throw new TeamFolderSyncStateChangeException("Unexpected error while disabling public folder synchronization", e);
		}
	}

	private async Task SendTeamFolderSyncUpdate(bool isActive)
	{
		var teamFolderSync = new TeamFolderSyncData
		{
			IsActive = isActive
		};

		await _appToUiCommunicator.SendTeamFolderSyncUpdate(teamFolderSync);
	}

	private bool SyncFolderExists(string syncFolderPath)
	{
		return _directory.Exists(syncFolderPath);
	}
}
