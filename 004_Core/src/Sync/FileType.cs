/*
 * Declares the basic sync vocabulary: file and folder kinds, a numbered member type, an
 * enumeration filter, a selective-sync helper, the sync folder contract, and the sync and transfer
 * state enums.
 */
using Common.Infrastructure;

namespace Core.Sync
{
    /// <summary>
    /// PlainFile is 0, so a default FileType is PlainFile.
    /// </summary>
    public enum FileType
    {
        PlainFile,
        CryptFile
    }

    public enum FolderType
    {
        PlainFolder,
        CryptContainer,
        CryptFolder
    }

    [NoIocRegistrationRequired]
    public interface IFileSystemEnumerationFilter
    {
        bool FilterWithWhitelist(Common.Adapter.IFileSystemInfo fileSystemInfo);

        bool Filter(Common.Adapter.IFileSystemInfo fileSystemInfo);
    }

    public interface ISelectiveSyncHelper
    {
        bool IsSelectableInTreeView(Common.DB.Models.BaseModels.IReadonlyBaseMember baseMember);
    }

    /// <summary>
    /// Numbering starts at 1, so default(MemberType) is 0 and matches no member. The enum joins the
    /// file kinds (1, 3) and folder kinds (2, 4, 5) on one scale.
    /// </summary>
    public enum MemberType
    {
        PlainFile = 1,
        PlainFolder = 2,
        CryptFile = 3,
        CryptFolder = 4,
        CryptContainer = 5
    }

    /// <summary>
    /// Exposes the sync folder and downloads folder paths, plus existence, initialization and root
    /// checks.
    /// </summary>
    public interface ISyncFolder
    {
        string SyncFolderPath { get; }
        string DownloadsFolderPath { get; }

        bool Exists();
        bool IsInitialized();
        bool IsRoot(string path);
    }

    /// <summary>
    /// Idle is 0, so an unset state reads as Idle. The WaitFor members run from WaitForCancellation
    /// (9) to WaitForApiNotAvailable (16). All of them except WaitForCancellation have a matching
    /// plain state, such as WaitForPause and Paused.
    /// </summary>
    public enum SyncState
    {
        Idle,
        Running,
        Paused,
        Offline,
        Suspended,
        Disabled,
        InsufficientStorage,
        Reconnecting,
        ApiNotAvailable,
        WaitForCancellation,
        WaitForPause,
        WaitForSuspended,
        WaitForDisabled,
        WaitForOffline,
        WaitForInsufficientStorage,
        WaitForReconnecting,
        WaitForApiNotAvailable,
        UsageExceeded,
        RescueModeDone,
        ReadOnlyStorageMode,
        ShutdownTriggered,
        NoUpdateAvailable,
        UpdateDelayed,
        PartialError,
        StorageFullWarning,
        SyncDisabledWarning,
        Success
    }

    /// <summary>
    /// StandBy is 0, so a default transfer state is StandBy, not NoTransfer.
    /// </summary>
    public enum SyncTransferState
    {
        StandBy,
        Uploading,
        Downloading,
        NoTransfer
    }
}
