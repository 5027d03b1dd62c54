/*
 * Reasons a dialog can be opened for; ShowCrashWindowTrigger.Reason carries one of these as its
 * name in text, so renaming a member changes what the UI receives.
 */
namespace Hub.Common.MessageData.MessageBox
{
    /// <summary>
    /// Why the UI shows an error or information dialog.
    /// </summary>
    public enum DialogReason
    {
        /// <summary>
        /// Casing is mixed across members; because the names travel as text, spelling and casing
        /// must stay exactly as they are.
        /// </summary>
        COPYDESTINATION_FAILED,
        CameraUploadDeviceHasBeenRemoved,
        CameraUploadDeviceLocked,
        CameraUploadFolderNotSynced,
        CameraUploadGeneralImportError,
        CameraUploadGeneralScanError,
        CameraUploadNoImportableContent,
        CameraUploadNoNewImportableContent,
        CameraUploadNotEnoughSpaceDuringImport,
        CameraUploadNotEnoughSpaceLocally,
        CryptMissingUserKey,
        DELETING_SHARE_FAILED,
        GeneralNotMoveable,
        GetDataFailed,
        InvalidCredentials,
        MOVE_SYNC_FOLDER_COPY_FAILED,
        MOVE_SYNC_FOLDER_DELETE_OLD_SYNC_FOLDER_FAILED,
        MOVE_SYNC_FOLDER_ENTRY_BLOCKLIST_COLLISION,
        MOVE_SYNC_FOLDER_NO_WRITE_AND_DELETE_PERMISSION,
        /// <summary>
        /// A success outcome among the errors, for the information kind of dialog.
        /// </summary>
        MOVE_SYNC_FOLDER_SUCCESS,
        MOVE_SYNC_FOLDER_WARNING_NO_HARD_DRIVE_DETECTED,
        OperationFailed,
        SHARE_TARGET_DELETED,
        ShareLinkNotFound,
        SyncFolderClear,
        SyncFolderHasSharesInside,
        SyncFolderHasStreamingSelectedFolders,
        SyncFolderIsInsideNewSyncFolder,
        SyncFolderIsInsideSyncFolder,
        SyncFolderNotEnoughFreeSpace,
        SyncFolderOldNew,
        SyncFolderParentOfNew,
        SyncFolderReplicationInProgress,
        SyncFolderReplicationNotPossible,
        SyncFolderRestoreInProgress
    }
}
