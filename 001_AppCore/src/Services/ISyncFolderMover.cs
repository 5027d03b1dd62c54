/*
 * Moves the sync folder into the enabled or disabled team-folder layout described by a shared
 * state context.
 */
using Crypt;

namespace App.Core.Services;

public interface ISyncFolderMover
{
    void MoveToEnabledTeamFolderSyncStructure(ChangeTeamFolderStateContext stateContext);
    void MoveToDisabledTeamFolderSyncStructure(ChangeTeamFolderStateContext stateContext);
}
