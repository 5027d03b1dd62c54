/*
 * Numbered reasons an operation can fail. They cover server answers, local file system problems,
 * encryption, sharing, sync folder, quota and connection cases. Every member has an explicit int,
 * so adding a member never shifts the others; a new member needs a number not yet taken.
 */
namespace Common.Enumerations
{
    public enum OperationExecutionError : int
    {
        /// <summary>
        /// Numbering starts at 1 and no member has 0, so default(OperationExecutionError) and an
        /// uninitialised field hold a value with no name.
        /// </summary>
        PathTooLong = 1,
        NotFound = 2,
        FileIsLocked = 3,
        InsufficientDiscSpace = 4,
        ServiceNotAvailable = 5,
        DeleteException = 6,
        Conflict = 7,
        BadRequest = 8,
        NotAuthorized = 9,
        AccessDenied = 10,
        Unreadable = 12,
        Unwritable = 13,
        InvalidFileName = 14,
        Unknown = 15,
        DownloadFileException = 16,
        UploadFileException = 17,
        InsufficientStorage = 18,
        RenameMoveException = 19,
        /// <summary>
        /// Members 20 to 29 and 32 carry the Local prefix and group errors raised on the local
        /// side.
        /// </summary>
        LocalModificationTimeOutOfRange = 20,
        LocalTooLongPathComponentInUtf8 = 21,
        LocalFileNotFound = 22,
        LocalDirectoryNotFound = 23,
        LocalSecurityException = 24,
        LocalArgumentException = 25,
        LocalIoException = 26,
        LocalCreationTimePlatformNotSupported = 27,
        LocalCreationTimeOutOfRange = 28,
        LocalModificationTimePlatformNotSupported = 29,
        CryptError = 30,
        NoUserKey = 31,
        LocalInvalidFileName = 32,
        ExcludedMember = 33,
        FileSystemLink = 34,
        WindowsNameConflictWithIgnoredLocalFileSystemEntry = 35,
        SyncFailedForUnidentifiableReason = 36,
        UnresolvableConflict = 37,
        InvalidTeamFolderRename = 38,
        TeamFolderWindowsNameConflict = 39,
        ReservedWindowsFileName = 40,
        FailedToCreateSafetyFolder = 41,
        ApplySubscriptionError = 42,
        MemberNameConflictWithMultifolderError = 43,
        MultifolderInsufficientRights = 44,
        /// <summary>
        /// Cancel sits among the errors, so a cancelled operation is reported through this same
        /// type.
        /// </summary>
        Cancel = 45,
        InternetConnectionFailed = 46,
        RestoreNoDataError = 47,
        NameTooLong = 48,
        DestinationIsReadOnly = 49,
        SourceShareNoLongerExist = 50,
        SourceShareIsReadOnly = 51,
        DestinationShareNoLongerExist = 52,
        DestinationShareIsReadOnly = 53,
        DestinationPathDoesNotExist = 54,
        RootShareOrParentShareIsAccessible = 55,
        RootDeleted = 56,
        DriveNotReady = 57,
        DiskError = 58,
        DAILY_TRANSFER_SPACE_EXCEEDED = 59,
        MemberExistNetworkPath = 60,
        MemberAttributesInvalidValue = 61,
        FailedToCreateConflictedCopy = 62,
        ServerError = 63
    }
}
