/*
 * Result of moving the sync folder; Success is 0 and each failure kind has a fixed number from 1
 * to 8.
 */
namespace Common.Enumerations
{
    public enum SyncFolderMoveState
    {
        Success = 0,
        FailedToDeleteOldFolder = 1,
        OldDirectoryNotFound = 2,
        FailedToCopyOldFolder = 3,
        Failure = 4,
        FolderNotWritable = 5,
        WarningNoHardDriveDetected = 6,
        BlocklistCollision = 7,
        IdenticalPath = 8
    }
}
