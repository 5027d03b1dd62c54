#nullable enable

namespace App.Core.Services;

// This class represents all required context to carry out a team folder state change. It depends on the scenario how many properties have a value
// Cases as follows:
//      - EnableTeamFolder && IsContinuation: continueEnableTeamFolder -> specific context has already been used to create the inital stateContext. Hence it can be passed directly.
//      - DisableTeamFolder && !IsContinuation: disableTeamFolder(pendingState, synFolderPath, alias, null)
//      - DisableTeamFolder && IsContinuation: continueDisableTeamFolder -> specific context has already been used to create the inital stateContext. Hence it can be passed directly.
//      - Startup && IsContinuation: continueWithStartup(continuationState)

public class ChangeTeamFolderStateContext
{
    public bool PendingTeamFolderSyncEnabledState { get; init; }
    public string SyncFolderPath { get; init; }
    public string Alias { get; init; }
    public IChangeTeamFolderStateContinuation? ContinuationState { get; set; } = null;
    public bool IsContinuation => ContinuationState != null;
    /// <summary>
    /// Returns true only when the stored continuation is exactly of type T; otherwise continuation
    /// is default and must not be used.
    /// </summary>
    public bool WithContinuation<T>(out T continuation) where T : IChangeTeamFolderStateContinuation, new()
    {
        if (ContinuationState is T c)
        {
            continuation = c;
            return true;
        }
        continuation = default!;
        return false;
    }
}

public class ChangeTeamFolderStateMoveContinuation : IChangeTeamFolderStateContinuation
{
    public string TempDirPath { get; init; }
}

// Disable is two-stepped: first back-up alaisFolder (can be skipped if does not exist) and depending move alias and cache folder || only cache folder,
// then delete original syncFolder and move either back-up'ed alias and .cache or .cache into new and empty syncFolder
public class DisableTeamFolderDeleteContinuation : IChangeTeamFolderStateContinuation
{
    public string TempDirPath { get; init; }
    public bool DidBackUpAliasFolder { get; init; }
}
