/*
 * Turns the UI's checked folder tree into a flat list of subscription entries. The walk is
 * depth-first, and every visited node becomes one entry with a link to its parent's entry. When
 * the node's pid is in the tree view cache, the entry also gets the cached member and plain key.
 * Only mixed nodes are descended into. For example, a top-level mixed A with a checked child B and
 * an unchecked child C gives A Mixed, B Checked, C Unchecked, and B's own children are not
 * visited.
 */
using System.Collections.Generic;
using Core.Models;
using Hub.Common.MessageData;
using Common.Enumerations;
using Common.DB.Models;

namespace App.Core.HubCommunication.Synchronization.SubscriptionExtractor
{
    public class SubscriptionExtractor : ISubscriptionExtractor
    {
        private readonly ITreeViewCache _treeViewCache;
        private readonly SubscriptionEnumStringMapper _subscriptionEnumStringMapper;

        public SubscriptionExtractor(ITreeViewCache treeViewCache)
        {
            _treeViewCache = treeViewCache;
            _subscriptionEnumStringMapper = new SubscriptionEnumStringMapper();
        }

        public List<SubscriptionInfo> GetSelectedNodesIncludingTopUnchecked(IReadOnlyList<TreeViewNode> nodes)
        {
            var subscriptionInfos = new List<SubscriptionInfo>();
            // The same list is passed down by reference, so entries from every level end up in one
            // list in visit order, with each parent before its children.
            GetSelectedNodesIncludingTopUncheckedRecursively(null, nodes, ref subscriptionInfos);

            return subscriptionInfos;
        }

        private void GetSelectedNodesIncludingTopUncheckedRecursively(
            SubscriptionInfo parentSubscriptionInfo,
            IReadOnlyList<TreeViewNode> nodes,
            ref List<SubscriptionInfo> results)
        {
            // A null child list ends the branch, so a mixed node without children adds only
            // itself.
            if (nodes == null)
            {
                return;
            }

            foreach (var node in nodes)
            {
                var subscriptionInfo = new SubscriptionInfo
                {
                    LocalMemberId = node.LocalMemberId,
                    Pid = node.Pid,
                    Name = node.name,
                    ParentSubscriptionInfo = parentSubscriptionInfo
                };
                if (_treeViewCache.TryGetCachedData(node.Pid, out var cachedTreeViewData))
                {
                    // The as cast leaves OnDemandApiMember null when the cached member is not an
                    // ApiMember, while PlainKey is still taken from the cache.
                    subscriptionInfo.OnDemandApiMember = cachedTreeViewData.BaseMember as ApiMember;
                    subscriptionInfo.PlainKey = cachedTreeViewData.ContentKey;
                }

                // Under a checked parent the node counts as checked, whatever its own check state.
                // Otherwise its string is mapped, and an unknown string throws and ends the whole
                // walk.
                var subType = ParentIsChecked(parentSubscriptionInfo)
                    ? SubscriptionType.Checked
                    : _subscriptionEnumStringMapper.Map(node.checkState);

                switch (subType)
                {
                    case SubscriptionType.Mixed:
                        subscriptionInfo.SubType = SubscriptionType.Mixed;
                        results.Add(subscriptionInfo);
                        GetSelectedNodesIncludingTopUncheckedRecursively(subscriptionInfo, node.children, ref results);
                        break;
                    case SubscriptionType.Checked:
                        subscriptionInfo.SubType = SubscriptionType.Checked;
                        results.Add(subscriptionInfo);
                        break;
                    case SubscriptionType.Unchecked:
                        subscriptionInfo.SubType = SubscriptionType.Unchecked;
                        results.Add(subscriptionInfo);
                        break;
                }
            }
        }

        private static bool ParentIsChecked(SubscriptionInfo parentSubscriptionInfo)
        {
            return parentSubscriptionInfo != null && parentSubscriptionInfo.SubType == SubscriptionType.Checked;
        }
    }
}
