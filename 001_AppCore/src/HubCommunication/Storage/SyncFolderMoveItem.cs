/*
 * Wraps a sync-folder validation result for a move and lets a too-long path override its
 * validation state.
 */
using App.Core.Services;
using Common.Enumerations;

namespace App.Core.HubCommunication.Storage;

public record SyncFolderMoveItem(SyncFolderValidateResult SyncFolderValidateResult, bool IsPathTooLong)
{
    public string Path => SyncFolderValidateResult.SelectedPath;

    /// <summary>
    /// A too-long path reports PathTooLong whatever the validation said.
    /// </summary>
    public SyncFolderValidateState State => IsPathTooLong ? SyncFolderValidateState.PathTooLong : SyncFolderValidateResult.State;

    public bool IsPathTooLong { get; } = IsPathTooLong;

    public bool MoveIsPossible => State == SyncFolderValidateState.Ok && !IsPathTooLong;

    public string RequiredSpace => SyncFolderValidateResult.RequiredDiskSpace;

    /// <summary>
    /// Declared private, so outside code reads the result through the derived properties above.
    /// </summary>
    private SyncFolderValidateResult SyncFolderValidateResult { get; } = SyncFolderValidateResult;
}
