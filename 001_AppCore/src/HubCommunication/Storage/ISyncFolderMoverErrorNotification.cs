/*
 * Takes a SyncFolderMoveItem and returns nothing.
 */
namespace App.Core.HubCommunication.Storage
{
    public interface ISyncFolderMoverErrorNotification
    {
        void ShowMessageForSyncFolderMoveState(SyncFolderMoveItem syncFolderMoveItem);
    }
}
