/*
 * Answers a UI request for the child folders of one tree node. Execute reads the request's Pid and
 * looks up the parent's plain content key in the tree view cache. It loads the child folder
 * members with that key, then filters and sorts them and sends them back as tree view nodes. Each
 * returned child's decrypted key is written back into the same cache under the child's pid, so a
 * later request for that child finds its own key there. A response is sent on every path: when the
 * connection is closed or the lookup throws, Nodes keeps whatever value the new response object
 * starts with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Hub.Common;
using Hub.Common.MessageData;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.HubCommunication.Synchronization;
using App.Core.IPC;
using App.Core.Services;
using Common.Logging;
using Common.DB.Models;
using App.Core.Crypt.TreeView;
using Core.MultifolderInterfaces;
using Core.Sync;

namespace App.Core.HubCommunication.Synchronization
{
    public class GetOnDemandTreeViewNodesAction : IHubAction
    {
        private readonly ISelectiveSyncHelper _selectiveSyncHelper;
        private readonly ITreeViewHelperService _treeViewHelperService;
        private readonly ITreeViewCache _treeViewCache;
        private readonly ITreeContentKeyDecryptor _treeContentKeyDecryptor;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly ILogger _logger;
        private readonly IMultifolderFeatureContext _multifolderFeatureContext;
        private readonly ErrorPathProvider _errorPathProvider;

        public GetOnDemandTreeViewNodesAction(
            ISelectiveSyncHelper selectiveSyncHelper,
            IAppToSyncCommunicator appToSyncCommunicator,
            ITreeViewHelperService treeViewHelperService,
            ITreeViewCache treeViewCache,
            ITreeContentKeyDecryptor treeContentKeyDecryptor,
            ILogger logger,
            IMultifolderFeatureContext multifolderFeatureContext)
        {
            _selectiveSyncHelper = selectiveSyncHelper;
            _treeViewHelperService = treeViewHelperService;
            _treeViewCache = treeViewCache;
            _treeContentKeyDecryptor = treeContentKeyDecryptor;
            _logger = logger;
            _multifolderFeatureContext = multifolderFeatureContext;
            _appToSyncCommunicator = appToSyncCommunicator;
            // The error path provider shares the same communicator as this action, so the error
            // paths it reports come from the same sync connection.
            _errorPathProvider = new ErrorPathProvider(appToSyncCommunicator);
        }

        public async Task Execute(HubActionChannel channel)
        {
            var request = channel.GetMessageData<OnDemandNodesRequest>();
            var response = new OnDemandNodesResponse();
            // Only with an open connection is the tree queried; otherwise only a warning is
            // logged.
            if (_appToSyncCommunicator.IsConnectionEstablished)
            {
                try
                {
                    response.Nodes = await FindSelectableTreeViewNodes(request);
                }
                catch (Exception ex)
                {
                    // The exception is logged and not rethrown, so the UI still receives a reply,
                    // just without nodes filled in.
                    _logger.Error("On Demand Node Creation Failed", ex);
                }
            }
            else
            {
                _logger.Warn("Action GetOnDemandTreeViewNodesAction called with Closed A2SCommunicator. This should not happen.");
            }

            await SendResponse(channel, response);
        }

        private static async Task SendResponse(HubActionChannel channel, OnDemandNodesResponse response)
        {
            await channel.Send(HubMessageNames.App2Ui.K2U_FillOnDemandTreeView, response);
        }

        /// <summary>
        /// Only the local name, pid, HasDirs flag and error flag are copied, so the UI node carries
        /// no key or path.
        /// </summary>
        private static TreeViewNode CreateTreeViewNode(ApiMember childApiMember, bool hasError)
        {
            return new TreeViewNode
            {
                name = childApiMember.LocalName,
                Pid = childApiMember.Pid,
                HasDirs = childApiMember.HasDirs,
                HasError = hasError
            };
        }

        private async Task<List<TreeViewNode>> FindSelectableTreeViewNodes(OnDemandNodesRequest data)
        {
            // When the parent pid is not cached, the key is null, and that null is passed on to
            // both the member lookup and the decryptor.
            var plainParentKey = GetPlainKey(data.Pid);
            var childApiMembers = await _treeViewHelperService.GetFolderApiMembersByParentPid(data.Pid, plainParentKey);
            return GetSelectableTreeViewNodesOrderedByName(childApiMembers, plainParentKey);
        }

        private global::Crypt.ContentKey GetPlainKey(string pid)
        {
            if (!_treeViewCache.TryGetCachedData(pid, out var cachedTreeViewData))
            {
                return null;
            }
            return cachedTreeViewData.ContentKey;
        }

        private List<TreeViewNode> GetSelectableTreeViewNodesOrderedByName(IEnumerable<ApiMember> childApiMembers, global::Crypt.ContentKey plainKey)
        {
            var result = new List<TreeViewNode>();
            // The error paths are fetched once per request, before the loop, and every child is
            // checked against that same set.
            var errorPaths = _errorPathProvider.GetErrorPaths();
            // Filtering runs before sorting, so only selectable children are ordered by LocalName
            // and then returned in that order.
            foreach (var childApiMember in childApiMembers
                         .Where(IsSelectableInTreeView)
                         .OrderBy(a => a.LocalName))
            {
                // The child's key is decrypted with the parent's plain key, and the cache then
                // maps the child's pid to that result, replacing any earlier entry for the pid.
                var decryptedKey = _treeContentKeyDecryptor.Decrypt(childApiMember, plainKey);
                _treeViewCache.Add(childApiMember, decryptedKey);
                // A child is flagged when its exact API path is in the error set, for example a
                // child whose Path equals a reported error path.
                var hasError = errorPaths.Contains(childApiMember.Path);
                result.Add(CreateTreeViewNode(childApiMember, hasError));
            }
            return result;
        }

        private bool IsSelectableInTreeView(ApiMember apiMember)
        {
            // A member must pass the helper's check and must not be a multifolder; the full tree
            // view lists multifolders separately, at top level, by name.
            return _selectiveSyncHelper.IsSelectableInTreeView(apiMember) && !IsMultifolder(apiMember);
        }
        
        private bool IsMultifolder(ApiMember apiMember)
        {
            return _multifolderFeatureContext.IsMultifolderByApiPath(apiMember.Path);
        }
    }
}
