/*
 * Computes selective-sync space for a team folder without any alias-specific handling. The whole
 * tree is extracted at once and sized as the root entry's size minus every selected RemoteFolder
 * entry.
 */
using App.Core.HubCommunication.Synchronization.SubscriptionExtractor;
using Common.Enumerations;
using Common.Infrastructure;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Synchronization.FileTree.SyncSpaceCalculation;

[NoIocRegistrationRequired]
public class TeamFolderInactiveSyncSpaceCalculationStrategy : ISyncSpaceCalculationStrategy
{
    private readonly ISubscriptionExtractor _subscriptionExtractor;

    public TeamFolderInactiveSyncSpaceCalculationStrategy (ISubscriptionExtractor subscriptionExtractor)
    {
        _subscriptionExtractor = subscriptionExtractor;
    }

    public long GetSizeOfSelectedNodes (List<TreeViewNode> treeNodes)
    {
        List<global::Core.Models.SubscriptionInfo> selectedNodes = _subscriptionExtractor.GetSelectedNodesIncludingTopUnchecked(treeNodes);
        long remoteSize = selectedNodes.Where(node => node.SubType == SubscriptionType.RemoteFolder)
                                       .Sum(node => node.OnDemandApiMember.Size);
        // Single throws unless exactly one extracted entry has no parent, so the selection must
        // form a single root.
        return selectedNodes.Single(node => node.ParentSubscriptionInfo == null).OnDemandApiMember.Size - remoteSize;
    }
}
