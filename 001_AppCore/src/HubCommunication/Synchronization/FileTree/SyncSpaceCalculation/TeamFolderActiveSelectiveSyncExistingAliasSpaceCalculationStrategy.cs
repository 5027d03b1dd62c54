/*
 * Computes the space a selective sync of a team folder would need. It counts the shared top-level
 * entries plus only the current user's own folder under "users". Each top-level node goes to the
 * subscription extractor separately and contributes its root size minus the sizes of its selected
 * RemoteFolder entries.
 */
using App.Core.HubCommunication.Synchronization.SubscriptionExtractor;
using Common.Infrastructure;
using Common.UserManagement;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Synchronization.FileTree.SyncSpaceCalculation;

[NoIocRegistrationRequired]
public class TeamFolderActiveSelectiveSyncExistingAliasSpaceCalculationStrategy : ISyncSpaceCalculationStrategy
{
    private readonly ISubscriptionExtractor _subscriptionExtractor;
    private readonly IUserCache _userCache;

    public TeamFolderActiveSelectiveSyncExistingAliasSpaceCalculationStrategy (ISubscriptionExtractor subscriptionExtractor, IUserCache userCache)
    {
        _subscriptionExtractor = subscriptionExtractor;
        _userCache = userCache;
    }

    public long GetSizeOfSelectedNodes (List<TreeViewNode> treeNodes)
    {
        // Expects the first tree node to be the team folder root. First throws if the list is
        // empty, if there is no "users" child, or if no child is named after the current alias.
        var teamFolderNodes = treeNodes.First().children;
        IEnumerable<TreeViewNode> nodesWithoutUsers = teamFolderNodes.Where(node => node.name != "users");
        TreeViewNode aliasNode = teamFolderNodes.First(node => node.name == "users")
                                            .children.First(node => node.name == _userCache.GetCurrentUser().Alias);
        var topLevelNodes = nodesWithoutUsers.ToList();
        topLevelNodes.Add(aliasNode);
        return CalculateTopLevelNodeSizes(topLevelNodes);
    }

    private long CalculateTopLevelNodeSizes (IEnumerable<TreeViewNode> topLevelNodes)
    {
        long totalSize = 0;
        foreach (TreeViewNode node in topLevelNodes)
        {
            List<global::Core.Models.SubscriptionInfo> selectedNodes = _subscriptionExtractor.GetSelectedNodesIncludingTopUnchecked([node]);
            totalSize += CalculateSize(selectedNodes);
        }

        return totalSize;
    }

    private long CalculateSize (List<global::Core.Models.SubscriptionInfo> selectedNodes)
    {
        long remoteSize = selectedNodes.Where(node => node.SubType == Common.Enumerations.SubscriptionType.RemoteFolder)
                                    .Sum(node => node.OnDemandApiMember.Size);
        // Single requires exactly one root entry per extraction. For example, a root of 1000 bytes
        // with RemoteFolder entries of 200 and 300 gives 500.
        return selectedNodes.Single(node => node.ParentSubscriptionInfo == null).OnDemandApiMember.Size - remoteSize;
    }
}
