#nullable enable
using Common.Adapter;
using Common.Enumerations;
using Common.IoC;
using System.IO;

namespace App.Core.Services;

/// <summary>
/// Moves a folder next to the sync folder under a fresh GUID-named temp name, so the sync folder
/// can be deleted or rebuilt.
/// </summary>
public class MoveToTemp : IMoveToTemp
{
    private readonly IGuid _guid;
    private readonly ITeamfolderFeatureSyncFolderService _syncFolderService;
    private readonly IDirectory _directory;

    public MoveToTemp(IGuid guid, ITeamfolderFeatureSyncFolderService syncFolderService, IDirectory directory)
    {
        _guid = guid;
        _syncFolderService = syncFolderService;
        _directory = directory;
    }

    public string Move(string sourcePath, string syncFolderPath) // syncFolder is mainRoot's location, sourcePath can be either mainRoot, mainRoot's child or deeper, alias folder or .cache folder
    {
        // Trailing backslashes are trimmed so GetParent returns the real parent, not the folder
        // itself.
        string parent = _directory.GetParent(syncFolderPath.TrimEnd('\\'))!.FullName;
        string tempDirPath = Path.Combine(parent, $"FenbeNix_{_guid.NewGuid()}");

        TeamfolderChangeResult moveState = _syncFolderService.TeamfolderMove(sourcePath, tempDirPath);

        ValidateMoveState(moveState, tempDirPath);

        return tempDirPath;
    }

    public string ResumeMove(string sourcePath, string targetPath)
    {
        // A resume copies over what already reached the temp path, overwriting it, then removes
        // the source.
        TeamfolderChangeResult moveState = _syncFolderService.CopyRemainingWithOverwrite(sourcePath, targetPath);

        ValidateMoveState(moveState, targetPath);

        return targetPath;
    }

    private static void ValidateMoveState(TeamfolderChangeResult moveState, string tempDirPath)
    {
        // Any state other than Success throws a recoverable exception that carries the temp path, so
        // a retry can resume instead of starting a new temp folder.
        if (moveState.SyncFolderMoveState != SyncFolderMoveState.Success)
        {
            var continuationState = new ChangeTeamFolderStateMoveContinuation
            {
                TempDirPath = tempDirPath
            };

            throw new RecoverableTeamFolderSyncStateChangeException("Move folder to temp failed!", moveState.SyncFolderMoveState, continuationState,
                moveState.ErrorMessage);
        }
    }
}
