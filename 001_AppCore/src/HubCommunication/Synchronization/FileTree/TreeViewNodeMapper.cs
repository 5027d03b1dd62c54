/*
 * Converts a SelectiveSyncTree into TreeViewNode objects for the view. AutoMapper copies the node
 * properties by convention; then, node by node, the check state is set from the subscription type,
 * an error flag is set where needed, and children are mapped recursively.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Hub.Common;
using Core.Extensions;
using Core.Sync;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Synchronization.FileTree
{
    public class TreeViewNodeMapper : ITreeViewNodeMapper
    {
        private readonly IMapper _mapper;
        private readonly SubscriptionEnumStringMapper _subscriptionEnumStringMapper;

        public TreeViewNodeMapper()
        {
            var config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<SelectiveSyncNode, TreeViewNode>();
            });
            _mapper = config.CreateMapper();
            _subscriptionEnumStringMapper = new SubscriptionEnumStringMapper();
        }

        public TreeViewNode Map(SelectiveSyncNode node)
        {
            return _mapper.Map<TreeViewNode>(node);
        }

        public TreeViewNode MapTreeWithoutErrors(SelectiveSyncTree syncTree)
        {
            // With an empty error dictionary, only encrypted nodes without a plain key are
            // flagged.
            var nullErrorDict = new Dictionary<string, SyncErrorItem>();
            return MapTree(syncTree, nullErrorDict);
        }

        public TreeViewNode MapTree(SelectiveSyncTree syncTree,
            Dictionary<string, SyncErrorItem> errorDict)
        {
            var root = syncTree.Root;
            var treeViewNode = MapChildrenRecursive(root, errorDict);
            // Only the top node is marked as unable to be unchecked.
            treeViewNode.cantBeUnchecked = true;
            return treeViewNode;
        }

        /// <summary>
        /// Recursion depth equals the tree depth. Children are mapped before the parent's
        /// checkState and error flag are set.
        /// </summary>
        private TreeViewNode MapChildrenRecursive(SelectiveSyncNode node,
            Dictionary<string, SyncErrorItem> errorDict)
        {
            var treeViewNode = Map(node);
            if (node.HasChildren)
            {
                treeViewNode.children = node.Children.Select(c => MapChildrenRecursive(c, errorDict)).ToList();
            }

            treeViewNode.checkState = _subscriptionEnumStringMapper.Map(node.SubscriptionInfo.SubType);
            if (HasError(node, errorDict))
                treeViewNode.HasError = true;
            return treeViewNode;
        }

        private bool HasError(SelectiveSyncNode node, Dictionary<string, SyncErrorItem> errorDict)
        {
            // Flagged when a non-blank path is an exact key in errorDict, or when the node is
            // encrypted and has no plain key, for example when decryption yielded none.
            return (!string.IsNullOrWhiteSpace(node.Path) && errorDict.ContainsKey(node.Path)) ||
                   (node.IsCrypt && node.SubscriptionInfo.PlainKey == null);
        }
    }
}
