/*
 * Turns a read-only list of TreeViewNode into a list of SubscriptionInfo.
 */
using Core.Models;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Synchronization.SubscriptionExtractor
{
    public interface ISubscriptionExtractor
    {
        List<SubscriptionInfo> GetSelectedNodesIncludingTopUnchecked(IReadOnlyList<TreeViewNode> nodes);
    }
}
