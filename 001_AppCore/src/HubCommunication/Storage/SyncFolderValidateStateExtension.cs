/*
 * Maps each sync-folder validation state to the dialog reason that explains why a move is refused.
 */
using Common.Enumerations;
using Hub.Common.MessageData.MessageBox;

namespace App.Core.HubCommunication.Storage;

public static class SyncFolderValidateStateExtension
{
	public static DialogReason ToErrorReason(this SyncFolderValidateState resourceKeyPart)
	{
		switch (resourceKeyPart)
		{
			// Reasons are not one-to-one with states: HasPlaceholder and PathTooLong share
			// GeneralNotMoveable, and IsOldOrNewSyncFolder shares its reason with the default
			// branch.
			case SyncFolderValidateState.IsOldOrNewSyncFolder:
				return DialogReason.SyncFolderOldNew;
			case SyncFolderValidateState.IsParentOfNewSyncFolder:
				return DialogReason.SyncFolderParentOfNew;
			case SyncFolderValidateState.NotEnoughSpace:
				return DialogReason.SyncFolderNotEnoughFreeSpace;
			case SyncFolderValidateState.HasShareItems:
				return DialogReason.SyncFolderHasSharesInside;
			case SyncFolderValidateState.IsRestoring:
				return DialogReason.SyncFolderRestoreInProgress;
			case SyncFolderValidateState.IsInsideNewSyncFolder:
				return DialogReason.SyncFolderIsInsideNewSyncFolder;
			case SyncFolderValidateState.IsInsideSyncFolder:
				return DialogReason.SyncFolderIsInsideSyncFolder;
			case SyncFolderValidateState.SyncProcessStartReplicationIsActive:
				return DialogReason.SyncFolderReplicationNotPossible;
			case SyncFolderValidateState.SyncProcessStartReplicationIsPendingOrPaused:
				return DialogReason.SyncFolderReplicationInProgress;
			// A placeholder in the folder, or a path that gets too long in the new place, has no
			// dedicated dialog and falls back to the general not-moveable message.
			case SyncFolderValidateState.HasPlaceholder:
			case SyncFolderValidateState.PathTooLong:
				return DialogReason.GeneralNotMoveable;
			case SyncFolderValidateState.HasStreamingSelectedFolders:
				return DialogReason.SyncFolderHasStreamingSelectedFolders;
			// Any state not listed here maps to SyncFolderOldNew. SyncFolderMoverErrorNotification
			// then shows that dialog with the current sync folder path and the item's path.
			default:
				return DialogReason.SyncFolderOldNew;
		}
	}
}
