/*
 * Enables or disables team-folder sync asynchronously, with each call driven by a
 * ChangeTeamFolderStateContext.
 */
using System.Threading.Tasks;
using Crypt;

namespace App.Core.Services;

public interface ITeamFolderSyncService
{
    Task EnableTeamFolderSyncAsync(ChangeTeamFolderStateContext stateContext);

    Task DisableTeamFolderSyncAsync(ChangeTeamFolderStateContext stateContext);
}
