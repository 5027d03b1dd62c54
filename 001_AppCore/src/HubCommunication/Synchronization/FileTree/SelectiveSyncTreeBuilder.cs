/*
 * Builds SelectiveSyncTree instances in four shapes: the full local tree walked depth-first, only
 * the first on-demand layer under the root, the root's on-demand children plus the current user's
 * alias folder found under "users", and a root holding only that alias folder. Each build starts
 * from the node provider's root node and keeps only the children the selective-sync helper reports
 * as selectable. API members, and encrypted local members whose subscription is Unchecked, are
 * registered in the tree view cache with their plain key. Three of the builders clear the cache
 * before building, and two of them turn an IpcCommunicationException into a logged warning.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Common.UserManagement;
using Core.IPC;
using Core.MultifolderInterfaces;
using Core.Sync;
using App.Core.HubCommunication.Synchronization.FileTree.Exceptions;

namespace App.Core.HubCommunication.Synchronization.FileTree
{
    public class SelectiveSyncTreeBuilder : ITreeBuilder
    {
        private readonly ISelectiveSyncHelper _selectiveSyncHelper;
        private readonly ISelectiveSyncNodeProvider _nodeProvider;
        private readonly ITreeViewCache _treeViewCache;
        private readonly IUserCache _userCache;
        private readonly IMultifolderFeatureContext _multifolderFeatureContext;

        private readonly ILogger _logger;

        public SelectiveSyncTreeBuilder(ISelectiveSyncHelper selectiveSyncHelper,
            ISelectiveSyncNodeProvider nodeProvider,
            ITreeViewCache treeViewCache,
            IUserCache userCache,
            IMultifolderFeatureContext multifolderFeatureContext,
            ILogger logger)
        {
            _selectiveSyncHelper = selectiveSyncHelper;
            _nodeProvider = nodeProvider;
            _treeViewCache = treeViewCache;
            _userCache = userCache;
            _multifolderFeatureContext = multifolderFeatureContext;
            _logger = logger;
        }

        /// <summary>
        /// On an IPC failure the tree built so far is returned; if GetRootNode itself failed, that
        /// tree holds only the default empty root.
        /// </summary>
        public async Task<SelectiveSyncTree> BuildTree()
        {
            _treeViewCache.Clear();
            var tree = new SelectiveSyncTree();
            try
            {
                var rootNode = await _nodeProvider.GetRootNode();
                tree.SetRoot(rootNode);
                FillTreeIterative(rootNode, tree);
            }
            catch (IpcCommunicationException)
            {
                _logger.Warn("Tree view could not be build because of IPC Communication Exception.");
            }


            return tree;
        }

        /// <summary>
        /// Nothing is caught here, so IPC failures and the ArgumentException from a missing API
        /// root reach the caller. Only direct children of the root are added, and children whose
        /// name is a multifolder name are left out.
        /// </summary>
        public async Task<SelectiveSyncTree> BuildInitialSyncTree()
        {
            _treeViewCache.Clear();

            var tree = new SelectiveSyncTree();

            var rootNode = await _nodeProvider.GetRootNode();
            tree.SetRoot(rootNode);
            await GetFirstOnDemandLayer(tree);
            return tree;
        }

        /// <summary>
        /// Throws NoUsersFolderInRemoteAlias when the root has no "users" child. The alias folder,
        /// if found, is added as a direct child of the root next to the other top-level folders.
        /// </summary>
        public async Task<SelectiveSyncTree> BuildInitialSyncTreeWithTeamFolderSyncEnabled()
        {
            _treeViewCache.Clear();
            var tree = new SelectiveSyncTree();
            var rootNode = await _nodeProvider.GetRootNode();
            tree.SetRoot(rootNode);
            var nodes = await GetAllNodesToAdd(tree, rootNode);
            CacheIfRequired(rootNode);
            foreach (var node in nodes)
            {
                tree.AddNode(node);
                tree.Root.AddChild(node);
                CacheIfRequired(node);
            }

            return tree;
        }

        /// <summary>
        /// Unlike the other builders, this one does not clear the tree view cache first.
        /// NoUsersFolderInRemoteAlias is not caught and reaches the caller.
        /// </summary>
        public async Task<SelectiveSyncTree> BuildTreeWithOnlyAlias()
        {
            var tree = new SelectiveSyncTree();
            try
            {
                var rootNode = await _nodeProvider.GetRootNode();
                tree.SetRoot(rootNode);
                var aliasNode = await GetUserAliasFolder(rootNode);
                // GetUserAliasFolder can return null when no child matches the alias, and then
                // no node is added.
                if (aliasNode is null)
                    return tree;
                tree.AddNode(aliasNode);
                tree.Root.AddChild(aliasNode);
                CacheIfRequired(aliasNode);
            }
            catch (IpcCommunicationException)
            {
                _logger.Warn("Tree view with only Alias could not be build because of IPC Communication Exception.");
            }

            return tree;
        }

        private async Task<List<SelectiveSyncNode>> GetAllNodesToAdd(SelectiveSyncTree tree,
            SelectiveSyncNode rootNode)
        {
            // The "users" node is dropped and the alias folder takes its place at the top level.
            // Both go through the same selectable filter and are sorted by name.
            var aliasNode = await GetUserAliasFolder(rootNode);
            var allNodesExceptUsers = await GetAllNodesExceptUsersNode(tree);
            if (aliasNode is not null)
                allNodesExceptUsers.Add(aliasNode);
            return allNodesExceptUsers
                .Where(node => _selectiveSyncHelper.IsSelectableInTreeView(node.BaseMember)).OrderBy(node => node.Name).ToList();
        }

        private async Task<List<SelectiveSyncNode>> GetAllNodesExceptUsersNode(SelectiveSyncTree tree)
        {
            var parent = tree.Root;
            var allNodes = await _nodeProvider.GetOnDemandNodes(parent.LocalMemberId, parent.Pid);
            // The match is exact and case-sensitive, so a child named "Users" is kept.
            return allNodes.Where(child => !child.Name.Equals("users")).ToList();
        }

        private async Task<SelectiveSyncNode> GetUserAliasFolder(SelectiveSyncNode root)
        {
            // Two on-demand lookups: first the root's children, to find "users", then the children
            // of "users", to find one named exactly as the current user's alias. On-demand nodes
            // have LocalMemberId 0, so the second lookup goes by the pid. Null is returned when no
            // alias matches.
            var usersNode = (await _nodeProvider.GetOnDemandNodes(root.LocalMemberId, root.Pid))
                .FirstOrDefault(child => child.Name.Equals("users"));

            if (usersNode == null)
            {
                _logger.Warn(
                    "Remote root has no 'users' child. Something is wrong!");
                throw new NoUsersFolderInRemoteAlias(
                    $"Root name: {root.Name} Root Pid: {root.Pid} Root LocalMemberId: {root.LocalMemberId}");
            }

            return (await _nodeProvider.GetOnDemandNodes(usersNode.LocalMemberId, usersNode.Pid))
                .FirstOrDefault(child => child.Name.Equals(_userCache.GetCurrentUser().Alias));
        }

        private async Task GetFirstOnDemandLayer(SelectiveSyncTree tree)
        {
            var root = tree.Root;
            var childNodes = await _nodeProvider.GetOnDemandNodes(root.LocalMemberId, root.Pid);
            // Multifolder names go into a hash set so that each child check is a set lookup.
            var multifolderNames = _multifolderFeatureContext.GetMultifolderNames().ToHashSet();
            var nodes = childNodes
                .Where(child => _selectiveSyncHelper.IsSelectableInTreeView(child.BaseMember) && IsNoMultifolder(child, multifolderNames))
                .OrderBy(x => x.Name);
            CacheIfRequired(root);
            foreach (var node in nodes)
            {
                root.AddChild(node);
                tree.AddNode(node);
                CacheIfRequired(node);
            }
        }

        /// <summary>
        /// Depth-first walk with an explicit stack; each popped node is expanded through its local
        /// child directories. Children are attached in name order, but pushing them in that order
        /// makes the last name pop first, so sorting shapes the child lists and not the visit
        /// order. A node the helper rejects is neither attached nor pushed, so its whole subtree is
        /// skipped.
        /// </summary>
        private void FillTreeIterative(SelectiveSyncNode root, SelectiveSyncTree tree)
        {
            var currentPeers = new Stack<SelectiveSyncNode>();
            currentPeers.Push(root);
            while (currentPeers.Count > 0)
            {
                var current = currentPeers.Pop();
                foreach (var node in _nodeProvider.GetChildNodes(current)
                    .Where(child => _selectiveSyncHelper.IsSelectableInTreeView(child.BaseMember)).OrderBy(x => x.Name))
                {
                    current.AddChild(node);
                    tree.AddNode(node);
                    CacheIfRequired(node);
                    currentPeers.Push(node);
                }
            }
        }

        private void CacheIfRequired(SelectiveSyncNode node)
        {
            if (ShouldBeCached(node))
                _treeViewCache.Add(node.BaseMember, node.SubscriptionInfo.PlainKey);
        }

        private static bool ShouldBeCached(SelectiveSyncNode node)
        {
            // && binds tighter than ||, so a node is cached if it is an ApiMember, or if it is a
            // LocalMember that is encrypted and Unchecked. A node with no base member, such as the
            // local root, is never cached.
            if (node.BaseMember is LocalMember localMember && IsUncheckedCryptMember(node, localMember) ||
                node.BaseMember is ApiMember)
                return true;

            return false;
        }

        private static bool IsUncheckedCryptMember(SelectiveSyncNode node, LocalMember localMember)
        {
            return localMember.IsCrypt && node.SubscriptionInfo.SubType == SubscriptionType.Unchecked;
        }

        private static bool IsNoMultifolder(SelectiveSyncNode node, IEnumerable<string> multifolderNames)
        {
            return !multifolderNames.Contains(node.Name);
        }
    }
}
