/*
 * Computes the selective-sync space for a team folder when the current user's folder has to be
 * loaded separately. Shared top-level entries other than "users" are sized as root size minus the
 * selected RemoteFolder entries. The user's folder comes from a separate tree holding only
 * aliases, which is built and mapped here. That folder adds its full size only when the "users"
 * node itself is selected as RemoteDirectory.
 */
using App.Core.HubCommunication.Synchronization.SubscriptionExtractor;
using Common.Enumerations;
using Common.Infrastructure;
using Common.UserManagement;
using Core.Models;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Synchronization.FileTree.SyncSpaceCalculation;

[NoIocRegistrationRequired]
public class TeamFolderActiveSelectiveSyncLoadAliasSpaceCalculationStrategy : ISyncSpaceCalculationStrategy
{
    private readonly ISubscriptionExtractor _subscriptionExtractor;
    private readonly ITreeBuilder _treeBuilder;
    private readonly ITreeViewNodeMapper _mapper;
    private readonly IUserCache _userCache;

    public TeamFolderActiveSelectiveSyncLoadAliasSpaceCalculationStrategy (ISubscriptionExtractor subscriptionExtractor,
                                                                           ITreeBuilder treeBuilder, ITreeViewNodeMapper mapper, IUserCache userCache)
    {
        _subscriptionExtractor = subscriptionExtractor;
        _treeBuilder = treeBuilder;
        _mapper = mapper;
        _userCache = userCache;
    }

    public long GetSizeOfSelectedNodes (List<TreeViewNode> treeNodes)
    {
        var teamFolderNodes = treeNodes.First().children;
        long teamFolderSize = CalculateTeamfolderSize(teamFolderNodes.Where(node => node.name != "users"));
        
        long aliasSize = CalculateAliasSize(treeNodes);
        return teamFolderSize + aliasSize;
    }

    private long CalculateAliasSize (List<TreeViewNode> treeNodes)
    {
        var usersNode = treeNodes.First().children.Where(node => node.name == "users").ToList();
        
        // First throws if no root entry comes back for "users"; that entry's SubType decides
        // whether the alias size counts at all.
        var usersRootNode = _subscriptionExtractor.GetSelectedNodesIncludingTopUnchecked(usersNode).First(info => info.ParentSubscriptionInfo == null);
        var isUsersAdded = usersRootNode.SubType == SubscriptionType.RemoteDirectory;

        // Waits synchronously for the alias-only tree, since this method is not async.
        var tempTree = _treeBuilder.BuildTreeWithOnlyAlias().Result; 
        // Keeps only the top-level children of the mapped tree that match the current alias; the
        // alias is read from the user cache on each use.
        var aliasNodes = _mapper.MapTreeWithoutErrors(tempTree).children.Where(node => node.name == _userCache.GetCurrentUser().Alias).ToList();
        // With no root entry named after the current alias, the user's folder adds 0.
        var aliasInfo = _subscriptionExtractor.GetSelectedNodesIncludingTopUnchecked(aliasNodes).FirstOrDefault(info => info.Name == _userCache.GetCurrentUser().Alias && info.ParentSubscriptionInfo == null);
        
        if (isUsersAdded && aliasInfo != null)
        {
            // The alias size is taken whole, with no RemoteFolder subtraction of the kind done in
            // CalculateSize.
            return aliasInfo.OnDemandApiMember.Size;
        }

        return 0;
    }

    private long CalculateTeamfolderSize (IEnumerable<TreeViewNode> teamFolderNodes)
    {
        long totalSize = 0;
        foreach (TreeViewNode node in teamFolderNodes)
        {
            List<SubscriptionInfo> selectedNodes = _subscriptionExtractor.GetSelectedNodesIncludingTopUnchecked([node]);
            totalSize += CalculateSize(selectedNodes);
        }

        return totalSize;
    }

    private long CalculateSize (List<SubscriptionInfo> selectedNodes)
    {
        long remoteSize = selectedNodes.Where(node => node.SubType == SubscriptionType.RemoteFolder)
                                    .Sum(node => node.OnDemandApiMember.Size);
        // For example, a root of 800 with one RemoteFolder entry of 300 contributes 500. Single
        // throws unless exactly one entry has no parent.
        return selectedNodes.Single(node => node.ParentSubscriptionInfo == null).OnDemandApiMember.Size - remoteSize;
    }
}
