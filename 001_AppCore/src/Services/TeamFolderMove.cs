/*
 * Moves or copies folders for the team-folder layout changes and reports the outcome as a
 * TeamfolderChangeResult rather than throwing. TeamfolderMove first asks ISyncFolderService to
 * move; on any other state it copies and then deletes the source. CopyRemainingWithOverwrite
 * always goes through a copy with overwrite followed by the delete, which lets a retry fill in a
 * target left by an earlier failure. Copy errors become FolderNotWritable for access denial and
 * FailedToCopyOldFolder otherwise, and a failed delete of the source becomes Failure.
 */
using Common.Adapter;
using Common.Enumerations;
using Common.Logging;
using System;

namespace App.Core.Services;

public class TeamfolderChangeResult
{
    /// <summary>
    /// Callers treat only Success as done and throw on any other state.
    /// </summary>
    public SyncFolderMoveState SyncFolderMoveState { get; init; }
    public string ErrorMessage { get; init; }
}

public partial class TeamfolderFeatureSyncFolderService : ITeamfolderFeatureSyncFolderService
{
    private readonly ILogger _logger;
    private readonly global::Core.Services.IIoService _ioService;
    private readonly ISyncFolderService _syncFolderService;

    public TeamfolderFeatureSyncFolderService(ILogger logger, global::Core.Services.IIoService ioService, ISyncFolderService syncFolderService)
    {
        _logger = logger;
        _ioService = ioService;
        _syncFolderService = syncFolderService;
    }

    public TeamfolderChangeResult TeamfolderMove(string oldSyncFolderPath, string newSyncFolderPath)
    {
        TeamfolderChangeResult result = _syncFolderService.Move(oldSyncFolderPath, newSyncFolderPath);

        // OldDirectoryNotFound counts as success, so a missing source does not trigger the copy
        // fallback.
        bool isMoveResultSuccess = result.SyncFolderMoveState is SyncFolderMoveState.Success or SyncFolderMoveState.OldDirectoryNotFound;
        return isMoveResultSuccess ? result : Copy(oldSyncFolderPath, newSyncFolderPath);
    }

    public TeamfolderChangeResult CopyRemainingWithOverwrite(string oldSyncFolderPath, string newSyncFolderPath)
    {
        TeamfolderChangeResult copyResult = TryCopyFolderWithOverwrite(oldSyncFolderPath, newSyncFolderPath);
        // The source is deleted only after a successful copy; otherwise the copy result is
        // returned and the source stays in place.
        return copyResult.SyncFolderMoveState == SyncFolderMoveState.Success ? TryDeleteOldFolder(oldSyncFolderPath) : copyResult;
    }

    private TeamfolderChangeResult Copy(string oldSyncFolderPath, string newSyncFolderPath)
    {
        TeamfolderChangeResult copyResult = TryCopyFolder(oldSyncFolderPath, newSyncFolderPath);
        return copyResult.SyncFolderMoveState == SyncFolderMoveState.Success ? TryDeleteOldFolder(oldSyncFolderPath) : copyResult;
    }

    private TeamfolderChangeResult TryDeleteOldFolder(string oldSyncFolderPath)
    {
        try
        {
            _ioService.DeleteFolder(oldSyncFolderPath);

            return new TeamfolderChangeResult
            {
                SyncFolderMoveState = SyncFolderMoveState.Success
            };
        }
        catch (Exception exception)
        {
            // A failed delete comes back as Failure; the copy at the target is left where it
            // is.
            _logger.Error($"Failed to delete old data folder ({oldSyncFolderPath})", exception);
            return new TeamfolderChangeResult
            {
                SyncFolderMoveState = SyncFolderMoveState.Failure,
                ErrorMessage = exception.Message
            };
        }
    }

    private TeamfolderChangeResult TryCopyFolderBase(string oldSyncFolderPath, string newSyncFolderPath, Func<string, string, bool> func)
    {
        try
        {
            // Only exceptions decide the result; the bool returned by func does not change it.
            func(oldSyncFolderPath, newSyncFolderPath);
        }
        catch (UnauthorizedAccessException e)
        {
            // Access denial is reported as FolderNotWritable without being logged.
            return new TeamfolderChangeResult
            {
                SyncFolderMoveState = SyncFolderMoveState.FolderNotWritable,
                ErrorMessage = e.Message
            };
        }
        catch (Exception exception)
        {
            _logger.Error("Failed to copy data folder from {0} to {1}: {2}", oldSyncFolderPath, newSyncFolderPath, exception.Message);
            return new TeamfolderChangeResult
            {
                SyncFolderMoveState = SyncFolderMoveState.FailedToCopyOldFolder,
                ErrorMessage = exception.Message
            };
        }

        return new TeamfolderChangeResult
        {
            SyncFolderMoveState = SyncFolderMoveState.Success
        };
    }
}
