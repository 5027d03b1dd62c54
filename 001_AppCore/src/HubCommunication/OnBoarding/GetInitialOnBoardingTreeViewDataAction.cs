/*
 * Builds the onboarding tree shown to the UI before the first sync and sends it in one message.
 * BuildInitialSyncTree produces the selective-sync tree, and the mapper turns it into one root
 * TreeViewNode. That root is wrapped in a TreeViewData, and one extra top-level node per
 * multifolder name is appended beside it. The tree build and the mapping must finish before the
 * multifolder nodes are added, because AddRange appends to the list that CreateTreeViewData
 * creates.
 */
using App.Core.HubCommunication.Synchronization.FileTree;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common;
using Hub.Common.MessageData;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.MultifolderInterfaces;
using Core.Sync;

namespace App.Core.HubCommunication.OnBoarding
{
    public class GetInitialOnBoardingTreeViewDataAction : IHubAction
    {
        private readonly ITreeBuilder _treeBuilder;
        private readonly ITreeViewNodeMapper _mapper;
        private readonly IMultifolderFeatureContext _multifolderFeatureContext;

        public GetInitialOnBoardingTreeViewDataAction(
            ITreeBuilder treeBuilder,
            ITreeViewNodeMapper mapper,
            IMultifolderFeatureContext multifolderFeatureContext)
        {
            _treeBuilder = treeBuilder;
            _mapper = mapper;
            _multifolderFeatureContext = multifolderFeatureContext;
        }

        public async Task Execute(HubActionChannel channel)
        {
            var selectiveSyncTree = await _treeBuilder.BuildInitialSyncTree();
            // An empty error map is passed, so the mapping has no sync errors to attach to nodes.
            var resultRoot = CreateTreeViewData(_mapper.MapTree(selectiveSyncTree, new Dictionary<string, SyncErrorItem>()));
            var multifolderNodes = GenerateMultifolderNodes();
            // GenerateMultifolderNodes is lazy, and AddRange enumerates it here exactly once. For
            // example, with two multifolder names, Nodes ends up with three entries: the mapped
            // root first, then the two multifolder nodes.
            resultRoot.Nodes.AddRange(multifolderNodes);
            await channel.Send(HubMessageNames.App2Ui.INITIAL_SYNC_TREE_VIEW_DATA, resultRoot);
        }

        private IEnumerable<TreeViewNode> GenerateMultifolderNodes()
        {
            // Each name becomes a flat node that is pre-checked and flagged isMultifolder.
            // SetUpInitialSyncAction later uses that flag to strip these nodes from the user's
            // selection.
            return _multifolderFeatureContext.GetMultifolderNames().Select(name => new TreeViewNode
            {
                name = name,
                checkState = "checked",
                isMultifolder = true
            });
        }

        /// <summary>
        /// Puts the mapped root into a fresh list, so callers can append siblings after it.
        /// </summary>
        private static TreeViewData CreateTreeViewData(TreeViewNode resultRoot)
        {
            return new TreeViewData { Nodes = new List<TreeViewNode> { resultRoot } };
        }
    }
}
