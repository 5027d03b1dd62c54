/*
 * Moves a sync folder on disk between two layouts. In the team-folder layout the user's data sits
 * in users/<alias> with .cache inside it. In the plain layout that alias folder is the root and
 * .cache sits at the root. Each strategy first moves the data into a temp folder through
 * IMoveToTemp, rebuilds the target layout, then moves the temp folder into place through
 * ITeamfolderFeatureSyncFolderService. A failed temp move or a failed delete throws
 * RecoverableTeamFolderSyncStateChangeException with a continuation; a retry with that
 * continuation in the context resumes at the failed step instead of starting over.
 */
using Common.Adapter;
using Common.Enumerations;
using Common.Logging;
using System.IO;

namespace App.Core.Services;

public class ToDisableTeamFolderSyncStructure : IMoveStrategy
{
    private readonly IDirectory _directory;
    private readonly ITeamfolderFeatureSyncFolderService _syncFolderService;
    private readonly IMoveToTemp _moveToTemp;
    private readonly ILogger _logger;

    public ToDisableTeamFolderSyncStructure(IDirectory directory, ITeamfolderFeatureSyncFolderService syncFolderService, IMoveToTemp moveToTemp,
        ILogger logger)
    {
        _directory = directory;
        _syncFolderService = syncFolderService;
        _moveToTemp = moveToTemp;
        _logger = logger;
    }

    public void Move(ChangeTeamFolderStateContext stateContext)
    {
        string syncFolderPath = stateContext.SyncFolderPath;
        string aliasFolderPath = Path.Combine(syncFolderPath, "users", stateContext.Alias);
        string cacheFolderPath = Path.Combine(syncFolderPath, ".cache");

        (bool aliasFolderExist, string tempPath) = MoveToTemp(stateContext, aliasFolderPath, cacheFolderPath);

        // removing all rest folders
        try
        {
            // The recursive delete removes the whole old tree, including users and every other
            // folder in it; the data to keep is already in the temp folder by this point.
            DeleteSyncFolder(stateContext.SyncFolderPath);
        }
        catch (IOException exception)
        {
            _logger.Error($"Failed to delete old syncFolder {stateContext.SyncFolderPath} because of: {exception}");
            // The continuation records the temp path and whether the alias folder was backed up,
            // so a retry skips the temp move and picks up again at this delete.
            var continuationState = new DisableTeamFolderDeleteContinuation
            {
                TempDirPath = tempPath,
                DidBackUpAliasFolder = aliasFolderExist
            };

            throw new RecoverableTeamFolderSyncStateChangeException(
                "Failed to delete old syncFolder " + syncFolderPath,
                SyncFolderMoveState.Failure,
                continuationState,
                exception.Message);
        }
        //copy file (create new root folder, move alias folder & .cache folder)
        if (aliasFolderExist)
        {
            // The temp folder holds the alias contents plus .cache, so it becomes the sync folder
            // itself.
            MoveToDestination(tempPath, syncFolderPath);
        }
        else
        {
            // Without an alias folder the temp folder holds only the cache contents, so an empty
            // root is created first and the temp folder becomes its .cache.
            _directory.CreateDirectory(syncFolderPath);
            MoveToDestination(tempPath, cacheFolderPath);
        }
    }

    private (bool, string) MoveToTemp(ChangeTeamFolderStateContext stateContext, string aliasFolderPath, string cacheFolderPath)
    {
        // A delete continuation means the temp copy is already complete, so no folder is touched
        // again and the stored values are reused.
        if (stateContext.WithContinuation<DisableTeamFolderDeleteContinuation>(out var continuation))
            return (continuation.DidBackUpAliasFolder, continuation.TempDirPath);

        // This check decides what the temp folder contains, and the result is passed on because
        // after the delete the alias folder can no longer be checked.
        bool aliasFolderExist = _directory.Exists(aliasFolderPath);
        string tempPath = aliasFolderExist
            ? MoveAliasAndCacheFolderToTemp(stateContext, aliasFolderPath, cacheFolderPath)
            : MoveCacheFolderToTemp(stateContext, cacheFolderPath);

        return (aliasFolderExist, tempPath);
    }

    private string MoveAliasAndCacheFolderToTemp(ChangeTeamFolderStateContext stateContext, string aliasFolderPath, string cacheFolderPath)
    {
        string tempPath;
        // A move continuation from an earlier failed temp move resumes by copying the rest of the
        // alias folder into the same recorded temp path, overwriting what is there.
        if (stateContext.WithContinuation<ChangeTeamFolderStateMoveContinuation>(out var continuation))
        {
            tempPath = _moveToTemp.ResumeMove(aliasFolderPath, continuation.TempDirPath);
        }
        else
        {
            tempPath = _moveToTemp.Move(aliasFolderPath, stateContext.SyncFolderPath);
        }
        // .cache is moved in both branches, after the alias folder is already in the temp folder,
        // so it ends up at tempPath/.cache.
        _directory.Move(cacheFolderPath, Path.Combine(tempPath, ".cache"));
        return tempPath;
    }

    private string MoveCacheFolderToTemp(ChangeTeamFolderStateContext stateContext, string cacheFolderPath)
    {
        if (!stateContext.WithContinuation<ChangeTeamFolderStateMoveContinuation>(out var continuation))
        {
            return _moveToTemp.Move(cacheFolderPath, stateContext.SyncFolderPath);
        }
        return _moveToTemp.ResumeMove(cacheFolderPath, continuation.TempDirPath);
    }

    private void DeleteSyncFolder(string syncFolderPath)
    {
        _directory.Delete(syncFolderPath, true);
    }

    private void MoveToDestination(string sourcePath, string destinationPath)
    {
        TeamfolderChangeResult moveState = _syncFolderService.TeamfolderMove(sourcePath, destinationPath);

        // A failure at this stage throws the plain exception with no continuation, unlike the
        // failures before the delete.
        if (moveState.SyncFolderMoveState != SyncFolderMoveState.Success)
        {
            throw new TeamFolderSyncStateChangeException("Move temp folder to destination failed!");
        }
    }
}
/// <summary>
/// Enable path: the whole sync folder becomes users/&lt;alias&gt; inside a freshly created root.
/// </summary>
public class ToEnabledTeamFolderSyncStructure : IMoveStrategy
{
    private readonly IDirectory _directory;
    private readonly ITeamfolderFeatureSyncFolderService _syncFolderService;
    private readonly IMoveToTemp _moveToTemp;

    public ToEnabledTeamFolderSyncStructure(IDirectory directory, ITeamfolderFeatureSyncFolderService syncFolderService, IMoveToTemp moveToTemp)
    {
        _directory = directory;
        _syncFolderService = syncFolderService;
        _moveToTemp = moveToTemp;
    }

    public void Move(ChangeTeamFolderStateContext stateContext)
    {
        string syncFolderPath = stateContext.SyncFolderPath;

        // Without a continuation the sync folder moves as a whole into a temp folder beside
        // itself; with one, the remaining contents are copied into the recorded temp path.
        string tempPath = stateContext.WithContinuation<ChangeTeamFolderStateMoveContinuation>(out var continuation)
            ? _moveToTemp.ResumeMove(syncFolderPath, continuation.TempDirPath)
            : _moveToTemp.Move(syncFolderPath, syncFolderPath);

        // move to new structure
        CreateNewFolderStructure(syncFolderPath);

        string destinationPath = Path.Combine(syncFolderPath, "users", stateContext.Alias);

        MoveToDestination(tempPath, destinationPath);

        //move subfolders from aliasfolder to root
        MoveDownloadsFolderToNewRoot(destinationPath, syncFolderPath);
    }

    /// <summary>
    /// The root must be recreated because the temp move took it away, and users must exist before
    /// the alias folder is moved into it.
    /// </summary>
    private void CreateNewFolderStructure(string syncFolderPath)
    {
        CreateRootFolder(syncFolderPath);
        CreateSubFolder("users", syncFolderPath);
    }

    private void CreateRootFolder(string syncFolderPath)
    {
        _directory.CreateDirectory(syncFolderPath);
    }

    private void CreateSubFolder(string folderName, string syncFolderPath)
    {
        var subFolderPath = Path.Combine(syncFolderPath, folderName);
        _directory.CreateDirectory(subFolderPath);
    }

    private void MoveToDestination(string tempPath, string destinationPath)
    {
        TeamfolderChangeResult moveState = _syncFolderService.TeamfolderMove(tempPath, destinationPath);

        if (moveState.SyncFolderMoveState != SyncFolderMoveState.Success)
        {
            throw new TeamFolderSyncStateChangeException("Move temp folder to destination failed!");
        }
    }

    private void MoveDownloadsFolderToNewRoot(string aliasFolderPath, string syncFolderPath)
    {
        // The old root's .cache, which now sits under the alias folder, is lifted back so the
        // cache stays at the top level of the sync folder.
        _directory.Move(
            Path.Combine(aliasFolderPath, ".cache"),
            Path.Combine(syncFolderPath, ".cache")
        );
    }
}
