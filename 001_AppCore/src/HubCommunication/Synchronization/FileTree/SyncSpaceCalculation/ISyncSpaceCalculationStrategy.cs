/*
 * Reduces a TreeViewNode list to a long size for the selected nodes.
 */
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Synchronization.FileTree.SyncSpaceCalculation
{
    public interface ISyncSpaceCalculationStrategy
    {
        long GetSizeOfSelectedNodes(List<TreeViewNode> treeNodes);
    }
}
