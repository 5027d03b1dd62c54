/*
 * Builds the nodes of the selective-sync tree view from two sources: local members read over the
 * sync communicator, and API members fetched on demand through the tree view helper service.
 * GetRootNode uses the local main root when the sync side reports one, and otherwise uses the API
 * root. GetChildNodes expands a local node by its LocalMemberId, while GetOnDemandNodes lists API
 * children by the parent's pid. A local child's subscription info is derived from its parent's, so
 * the parent's subscription type and decrypted key flow down the tree. Every path ends in
 * CreateNode, which sets the node's flags from the underlying member.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Core.IPC;
using Core.Models;
using Core.Extensions;
using App.Core.IPC;
using App.Core.Services;

namespace App.Core.HubCommunication.Synchronization.FileTree
{
    public class SelectiveSyncNodeProvider : ISelectiveSyncNodeProvider
    {
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly ITreeSubscriptionProvider _treeSubscriptionProvider;
        private readonly ITreeNameProvider _treeNameProvider;
        private readonly ITreeViewHelperService _treeViewHelperService;

        public SelectiveSyncNodeProvider(IAppToSyncCommunicator communicator,
            ITreeSubscriptionProvider treeSubscriptionProvider,
            ITreeNameProvider treeNameProvider,
            ITreeViewHelperService treeViewHelperService)
        {
            _appToSyncCommunicator = communicator;
            _treeSubscriptionProvider = treeSubscriptionProvider;
            _treeNameProvider = treeNameProvider;
            _treeViewHelperService = treeViewHelperService;
        }

        /// <summary>
        /// parentNode must carry both the LocalMemberId used to list its child directories and the
        /// SubscriptionInfo from which each child's subscription info is derived.
        /// </summary>
        public List<SelectiveSyncNode> GetChildNodes(SelectiveSyncNode parentNode)
        {
            var children = GetChildFolders(parentNode.LocalMemberId);
            return CreateNodeList(children, parentNode);
        }

        private List<SelectiveSyncNode> CreateNodeList(IEnumerable<LocalMemberWithPath> children, SelectiveSyncNode parent)
        {
            // Each child is paired with subscription info derived from the parent's, so it
            // inherits the parent's subscription type unless the parent is OnDemand, and its key
            // is decrypted with the parent's plain key; Item2 is that subscription info.
            return children.Select(child =>
                    (child, _treeSubscriptionProvider.GetNodeSubscriptionInfo(parent.SubscriptionInfo, child.Member)))
                .Select(t => CreateNode(_treeNameProvider.GetDirName(t.child.Member),
                    t.child.Member.Id,
                    t.child.Member.Pid,
                    t.Item2,
                    t.child.Path,
                    t.child.Member)).ToList();
        }

        /// <summary>
        /// A parentId of 0 makes GetNodeById return null. A parentPid with text is used as given;
        /// otherwise the pid comes from the local parent node. The parent's plain key, when there
        /// is one, is passed so that encrypted children can be listed.
        /// </summary>
        public async Task<List<SelectiveSyncNode>> GetOnDemandNodes(long parentId, string parentPid)
        {
            var parentSyncNode = GetNodeById(parentId);
            var parentFolderPid = string.IsNullOrWhiteSpace(parentPid) ? parentSyncNode.Pid : parentPid;
            var childList = await
                _treeViewHelperService.GetFolderApiMembersByParentPid(parentFolderPid, parentSyncNode?.SubscriptionInfo
                    ?.PlainKey);
            return childList.Select(m =>
            {
                // On-demand children do not inherit from the parent: each one gets root-style
                // subscription info, which is always Enabled, and LocalMemberId 0.
                var subscriptionInfo = _treeSubscriptionProvider.GetApiRootSubscriptionInfo(m);
                return CreateNode(m.Name, 0, m.Pid, subscriptionInfo, m.Path, m);
            }).ToList();
        }

        public async Task<SelectiveSyncNode> GetRootNode()
        {
            // Only the API path can throw here, with an ArgumentException when no root member
            // comes back.
            if (_appToSyncCommunicator.HasLocalMainRoot()) return CreateLocalRootGraphNode();
            return await CreateApiRootGraphNode();
        }

        /// <summary>
        /// Id 0 means "no local member". Otherwise the member and its path come from two separate
        /// communicator calls, and the subscription info is derived from an empty SubscriptionInfo
        /// as parent, so no parent key is available for decryption.
        /// </summary>
        private SelectiveSyncNode GetNodeById(long id)
        {
            if (id == 0) return null;

            var requestResponse = _appToSyncCommunicator.GetLocalMemberById(id);
            var path = _appToSyncCommunicator.GetLocalPathByLocalMemberId(id);
            var subscriptionInfo =
                _treeSubscriptionProvider.GetNodeSubscriptionInfo(new SubscriptionInfo(),
                    requestResponse.LocalMember);
            return CreateNode(requestResponse.LocalMember.Name, id, requestResponse.LocalMember.Pid, subscriptionInfo,
                path, requestResponse.LocalMember);
        }

        private IEnumerable<LocalMemberWithPath> GetChildFolders(long parentId)
        {
            return _appToSyncCommunicator.MainStoreLocalChildDirectoriesById(parentId).Members;
        }

        private SelectiveSyncNode CreateLocalRootGraphNode()
        {
            var root = _appToSyncCommunicator.MainStoreLocalRoot();
            var subscriptionInfo = _treeSubscriptionProvider.GetLocalRootSubscriptionInfo(root);
            // The local root gets the literal path "root" and no base member, so CreateNode marks
            // it as a folder with HasDirs false and IsCrypt false.
            return CreateNode(_treeNameProvider.GetRootName(root.Name), root.Id, root.Pid, subscriptionInfo,
                "root");
        }

        private async Task<SelectiveSyncNode> CreateApiRootGraphNode()
        {
            var apiMember = await _treeViewHelperService.GetRootApiMember();
            if (apiMember == null)
                throw new System.ArgumentException("Could not create root tree node");
            var subscriptionInfo = _treeSubscriptionProvider.GetApiRootSubscriptionInfo(apiMember);
            // API roots have no local member, so LocalMemberId is 0 and later lookups rely on the
            // pid.
            return CreateNode(_treeNameProvider.GetDirName(apiMember), 0, apiMember.Pid, subscriptionInfo, apiMember.Path,
                apiMember);
        }


        /// <summary>
        /// Without a baseMember, IsFolder defaults to true and HasDirs to false. IsMultifolder is
        /// always false for nodes built here.
        /// </summary>
        private static SelectiveSyncNode CreateNode(string name, long localMemberId, string pid,
            SubscriptionInfo subscriptionInfo, string path,
            IReadonlyBaseMember baseMember = null)
        {
            return new SelectiveSyncNode
            {
                Name = name, LocalMemberId = localMemberId, SubscriptionInfo = subscriptionInfo, BaseMember = baseMember,
                IsFolder = baseMember?.IsFolder ?? true, Pid = pid,
                HasDirs = baseMember?.HasDirs ?? false,
                Path = path, IsCrypt = IsToBeDecrypted(baseMember), IsMultifolder = false
            };
        }

        private static bool IsToBeDecrypted(IReadonlyBaseMember baseMember)
        {
            // A LocalMember uses its stored IsCrypt flag, and an ApiMember is checked through
            // IsCryptMember. Any other type, or null, gives false.
            return baseMember switch
            {
                LocalMember localMember => localMember.IsCrypt,
                ApiMember apiMember => apiMember.IsCryptMember(),
                _ => false
            };
        }
    }
}
