/*
 * Shows the error dialog that explains why the sync folder cannot be moved to a chosen place, and
 * does nothing when the move is possible. The item's validation state is mapped to a dialog
 * reason. Each reason then gets the dialog arguments it needs: the current and chosen paths, only
 * the chosen path, the required space, the sync folder name, or none.
 */
using Hub.Common.MessageData;
using Hub.Common.MessageData.MessageBox;
using Common.Services.AppService;
using Common.UserManagement;

namespace App.Core.HubCommunication.Storage;

public class SyncFolderMoverErrorNotification(
	IAppToUiCommunicator appToUiCommunicator,
	IAppService appService,
	IUserCache userCache)
	: ISyncFolderMoverErrorNotification
{
	public void ShowMessageForSyncFolderMoveState(SyncFolderMoveItem syncFolderMoveItem)
	{
		if (syncFolderMoveItem.MoveIsPossible)
		{
			return;
		}

		var errorReason = syncFolderMoveItem.State.ToErrorReason();
		switch (errorReason)
		{
			case DialogReason.SyncFolderOldNew:
				appToUiCommunicator.SendShowErrorWindow(errorReason, userCache.GetCurrentUser().SyncFolderPath, syncFolderMoveItem.Path);
				break;
			case DialogReason.SyncFolderParentOfNew:
				appToUiCommunicator.SendShowErrorWindow(errorReason, syncFolderMoveItem.Path);
				break;
			case DialogReason.SyncFolderNotEnoughFreeSpace:
				appToUiCommunicator.SendShowErrorWindow(errorReason, syncFolderMoveItem.RequiredSpace);
				break;
			case DialogReason.SyncFolderHasSharesInside:
			case DialogReason.SyncFolderHasStreamingSelectedFolders:
				appToUiCommunicator.SendShowErrorWindow(errorReason, appService.SyncFolderName);
				break;
			default:
				appToUiCommunicator.SendShowErrorWindow(errorReason);
				break;
		}
	}
}
