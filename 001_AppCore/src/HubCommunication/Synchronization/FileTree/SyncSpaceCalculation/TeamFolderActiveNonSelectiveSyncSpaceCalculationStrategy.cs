/*
 * Sums the selected size for an active team folder without selective sync. It adds
 * OnDemandApiMember.Size for every extracted node whose type is Enabled, so unchecked top nodes
 * are extracted but not counted.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Enumerations;
using Hub.Common;
using Hub.Common.MessageData;
using Common.Infrastructure;
using App.Core.HubCommunication.Synchronization.SubscriptionExtractor;

namespace App.Core.HubCommunication.Synchronization.FileTree.SyncSpaceCalculation
{
    [NoIocRegistrationRequired]
    public class TeamFolderActiveNonSelectiveSyncSpaceCalculationStrategy : ISyncSpaceCalculationStrategy
    {
        private readonly ISubscriptionExtractor _subscriptionExtractor;

        public TeamFolderActiveNonSelectiveSyncSpaceCalculationStrategy(ISubscriptionExtractor subscriptionExtractor)
        {
            _subscriptionExtractor = subscriptionExtractor;
        }

        public long GetSizeOfSelectedNodes(List<TreeViewNode> treeNodes)
        {
            // Only the children of the first node are passed on, so the root itself is never
            // counted.
            treeNodes = treeNodes.First().children;
            return _subscriptionExtractor.GetSelectedNodesIncludingTopUnchecked(treeNodes)
                .Where(node => node.SubType == SubscriptionType.Enabled)
                .Sum(node => node.OnDemandApiMember.Size);
        }
    }
}
