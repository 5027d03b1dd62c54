/*
 * Each root method yields a SubscriptionInfo, from either a local root response or an ApiMember.
 * That result can be passed as the parent to GetNodeSubscriptionInfo for a child member, and each
 * child's result can serve as the parent one level further down.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Core.IPC;
using Core.Models;

namespace App.Core.HubCommunication.Synchronization.FileTree
{
    public interface ITreeSubscriptionProvider
    {
        SubscriptionInfo GetLocalRootSubscriptionInfo(SyncDataStoreLocalRootRequestResponse root);

        SubscriptionInfo GetApiRootSubscriptionInfo(ApiMember apiMember);

        SubscriptionInfo GetNodeSubscriptionInfo(
            SubscriptionInfo parentSubscriptionInfo,
            IReadonlyBaseMember child);
    }
}
