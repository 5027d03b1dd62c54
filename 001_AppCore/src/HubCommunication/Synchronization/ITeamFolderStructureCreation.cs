/*
 * Takes the new active state and an async change function, and returns TeamFolderSyncData.
 */
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Synchronization
{
    public interface ITeamFolderStructureCreation
    {
        Task<TeamFolderSyncData> ChangeTeamFolderSyncState(
            bool isActive,
            Func<Task> changeFunc);
    }
}
