/*
 * Builds SubscriptionInfo for the local root, the API root and each child node. A subscription
 * type is looked up on the sync side by pid, with a fallback to the local member id, and Unchecked
 * is used when neither is found. A child inherits its parent's type unless the parent is OnDemand,
 * has its plain key decrypted from the parent's key, and keeps a link to the parent's info.
 */
using Core.IPC;
using Core.Models;
using Common.Enumerations;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Crypt;
using App.Core.Crypt.TreeView;
using App.Core.IPC;

namespace App.Core.HubCommunication.Synchronization.FileTree
{
    public class TreeSubscriptionProvider : ITreeSubscriptionProvider
    {
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly ITreeContentKeyDecryptor _treeContentKeyDecryptor;

        public TreeSubscriptionProvider(
            IAppToSyncCommunicator appToSyncCommunicator,
            ITreeContentKeyDecryptor treeContentKeyDecryptor)
        {
            _appToSyncCommunicator = appToSyncCommunicator;
            _treeContentKeyDecryptor = treeContentKeyDecryptor;
        }

        public SubscriptionInfo GetLocalRootSubscriptionInfo(SyncDataStoreLocalRootRequestResponse root)
        {
            var subType = GetSubscriptionType(root.Pid, root.Id);
            // no subscription so we have unchecked so we are in teamdrive mode
            // there we set the subscription to enabled but truely all nodes are unchecked
            if (subType == SubscriptionType.Unchecked)
                subType = SubscriptionType.Enabled;

            // LocalMemberSubscriptionType keeps the root's own type, even when SubType was changed
            // to Enabled.
            return new SubscriptionInfo
            {
                LocalMemberId = root.Id, Pid = root.Pid, SubType = subType,
                LocalMemberSubscriptionType = root.SubscriptionType,
            };
        }


        /// <summary>
        /// Always Enabled, with LocalMemberId 0 and LocalMemberSubscriptionType Unchecked. No
        /// PlainKey is set, so children decrypt starting from a null parent key.
        /// </summary>
        public SubscriptionInfo GetApiRootSubscriptionInfo(ApiMember apiMember)
        {
            var subType = SubscriptionType.Enabled;
            return new SubscriptionInfo
            {
                LocalMemberId = 0, Pid = apiMember.Pid, SubType = subType,
                LocalMemberSubscriptionType = SubscriptionType.Unchecked, OnDemandApiMember = apiMember
            };
        }

        public SubscriptionInfo GetNodeSubscriptionInfo(SubscriptionInfo parentSubscriptionInfo,
            IReadonlyBaseMember child)
        {
            SubscriptionType subType;
            // For example, a parent that is Enabled makes the child Enabled with no lookup, while
            // an OnDemand parent makes the child use its own subscription, or Unchecked if it has
            // none.
            if (parentSubscriptionInfo.SubType == SubscriptionType.OnDemand)
                subType = GetSubscriptionType(child.Pid, child.Id);
            else
                subType = parentSubscriptionInfo.SubType;
            var key = _treeContentKeyDecryptor.Decrypt(child, parentSubscriptionInfo.PlainKey);

            var subscription = new SubscriptionInfo
            {
                LocalMemberId = child.Id,
                Pid = child.Pid,
                SubType = subType,
                LocalMemberSubscriptionType = GetLocalMemberSubscriptionTypeByBaseMember(child),
                OnDemandApiMember = child as ApiMember,
                PlainKey = key,
                ParentSubscriptionInfo = parentSubscriptionInfo
            };

            return subscription;
        }

        private SubscriptionType GetSubscriptionType(string pid, long id)
        {
            // The id lookup runs only when the pid lookup returns null; NewSubType is the value
            // used.
            var subscription = _appToSyncCommunicator.GetByPid(pid) ?? _appToSyncCommunicator.GetByLocalMemberId(id);
            return subscription == null ? SubscriptionType.Unchecked : subscription.NewSubType;
        }

        private static SubscriptionType GetLocalMemberSubscriptionTypeByBaseMember(IReadonlyBaseMember baseMember)
        {
            // Any member that is not a LocalMember reports Unchecked.
            return baseMember is LocalMember localMember ? localMember.SubscriptionType : SubscriptionType.Unchecked;
        }
    }
}
