/*
 * Picks how the size of the selected folders is calculated, from the team-folder and
 * selective-sync flags and from the shape of the mapped tree view. A new strategy object is
 * created on each call and gets only the dependencies it needs.
 */
using System.Collections.Generic;
using System.Linq;
using Common.UserManagement;
using Hub.Common.MessageData;
using App.Core.HubCommunication.Synchronization.SubscriptionExtractor;

namespace App.Core.HubCommunication.Synchronization.FileTree.SyncSpaceCalculation
{
    public class SyncSpaceCalculationStrategyProvider : ISyncSpaceCalculationStrategyProvider
    {
        private readonly IUserCache _userCache;
        private readonly ISubscriptionExtractor _subscriptionExtractor;
        private readonly ITreeBuilder _treeBuilder;
        private readonly ITreeViewNodeMapper _mapper;


        public SyncSpaceCalculationStrategyProvider(IUserCache userCache,
            ISubscriptionExtractor subscriptionExtractor,
            ITreeBuilder treeBuilder,
            ITreeViewNodeMapper mapper)
        {
            _userCache = userCache;
            _subscriptionExtractor = subscriptionExtractor;
            _treeBuilder = treeBuilder;
            _mapper = mapper;
        }

        /// <summary>
        /// Order matters: an inactive team folder wins whatever the selective-sync flag is. For
        /// example, with the team folder active, selective sync on and an empty "users" node, the
        /// load-alias strategy is returned, and it is the only one given the tree builder and the
        /// mapper.
        /// </summary>
        public ISyncSpaceCalculationStrategy GetStrategy(bool isTeamFolderActive, bool isSelectiveSyncActive,
            List<TreeViewNode> nodes)
        {
            if (!isTeamFolderActive)
                return new TeamFolderInactiveSyncSpaceCalculationStrategy(_subscriptionExtractor);
            if (!isSelectiveSyncActive)
                return new TeamFolderActiveNonSelectiveSyncSpaceCalculationStrategy(_subscriptionExtractor);
            if (HasAliasNode(nodes))
                return new TeamFolderActiveSelectiveSyncExistingAliasSpaceCalculationStrategy(_subscriptionExtractor,
                    _userCache);
            return
                new TeamFolderActiveSelectiveSyncLoadAliasSpaceCalculationStrategy(_subscriptionExtractor, _treeBuilder,
                    _mapper, _userCache);
        }

        /// <summary>
        /// nodes must be non-empty, and its first node must have a child named exactly "users", or
        /// First throws. The result is true when that "users" node already has children, meaning
        /// the alias folder is loaded.
        /// </summary>
        private bool HasAliasNode(List<TreeViewNode> nodes)
        {
            return nodes.First().children.First(node => node.name == "users").children.Count > 0;
        }
    }
}
