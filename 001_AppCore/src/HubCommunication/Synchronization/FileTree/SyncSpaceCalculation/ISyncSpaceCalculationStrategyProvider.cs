/*
 * Picks an ISyncSpaceCalculationStrategy from the team folder and selective sync flags and a node
 * list; the chosen strategy then sizes a node list.
 */
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Synchronization.FileTree.SyncSpaceCalculation
{
    public interface ISyncSpaceCalculationStrategyProvider
    {
        ISyncSpaceCalculationStrategy GetStrategy(
            bool isTeamFolderActive,
            bool isSelectiveSyncActive,
            List<TreeViewNode> nodes);
    }
}
