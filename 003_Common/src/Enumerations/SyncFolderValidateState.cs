/*
 * Outcomes of checking a folder chosen as the sync folder: Ok, ValidatedButWarning, or one of many
 * reasons it is refused, such as write access, space, drive type, path length or overlap with
 * another sync folder. Failure is 0, so an unset value reads as a failure.
 */
namespace Common.Enumerations
{
    public enum SyncFolderValidateState
    {
        Failure = 0,
        Ok = 1,
        FolderNotWritable = 2,
        NotEnoughSpace = 4,
        CannotUseCacheFolderSubfolder = 5,
        NoNtfs = 7,
        PathNameNotShortEnough = 8,
        SyncFolderAlreadyInUse = 9,
        NoFixedDrive = 11,
        CannotDetectUsb = 12,
        PathTooLong = 13,
        TargetFolderWithinMultifolder = 14,
        SyncfolderBlockedByExistingFile = 15,
        ValidatedButWarning = 16,
        IsOldOrNewSyncFolder = 17,
        IsParentOfNewSyncFolder = 18,
        HasShareItems = 19,
        IsRestoring = 20,
        IsInsideNewSyncFolder = 21,
        IsInsideSyncFolder = 22,
        SyncProcessStartReplicationIsActive = 23,
        SyncProcessStartReplicationIsPendingOrPaused = 24,
        HasPlaceholder = 25,
        HasStreamingSelectedFolders = 26
    }
}
