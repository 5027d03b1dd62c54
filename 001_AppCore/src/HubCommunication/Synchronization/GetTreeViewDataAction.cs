/*
 * Builds the whole tree view for the UI. With an open connection, it gathers the sync errors to
 * report and builds the selected tree. It then maps that tree to one root node marked with those
 * errors and appends one checked node for each multifolder name. A reply is sent on every path,
 * and with a closed connection it holds an empty node list.
 */
using System.Collections.Generic;
using System.Linq;
using Hub.Common;
using Hub.Common.MessageData;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.HubCommunication.Synchronization;
using App.Core.HubCommunication.Synchronization.FileTree;
using Common.Logging;
using System.Threading.Tasks;
using App.Core.IPC;
using Core.Sync;
using Core.MultifolderInterfaces;

namespace App.Core.HubCommunication.Synchronization
{
    public class GetTreeViewDataAction : IHubAction
    {
        private readonly ITreeBuilder _treeBuilder;
        private readonly ITreeViewNodeMapper _mapper;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly ILogger _logger;
        private readonly IMultifolderFeatureContext _multifolderFeatureContext;

        public GetTreeViewDataAction(
            ITreeBuilder treeBuilder,
            ITreeViewNodeMapper mapper,
            IAppToSyncCommunicator appToSyncCommunicator,
            ILogger logger,
            IMultifolderFeatureContext multifolderFeatureContext)
        {
            _treeBuilder = treeBuilder;
            _mapper = mapper;
            _appToSyncCommunicator = appToSyncCommunicator;
            _logger = logger;
            _multifolderFeatureContext = multifolderFeatureContext;
        }

        public async Task Execute(HubActionChannel channel)
        {
            // Starting from an empty result means the closed-connection path still sends a valid,
            // empty list.
            var result = EmptyTreeViewData();

            if (_appToSyncCommunicator.IsConnectionEstablished)
            {
                var syncErrorList = _appToSyncCommunicator.GetErrorsToNotify();
                // Errors are keyed by local path, or by API path when there is none; errors with
                // no key are skipped and only the first error for each key is kept.
                var syncErrorDict = syncErrorList
                    .Where(item => (item.LocalPath ?? item.ApiPath) != null)
                    .GroupBy(item => item.LocalPath ?? item.ApiPath)
                    .ToDictionary(group => group.Key, group => group.First());

                // The tree is built only after the error dictionary exists, because the mapper
                // needs both.
                var selectedTree = await _treeBuilder.BuildTree();
                var nodes = _mapper.MapTree(selectedTree, syncErrorDict);
                // The mapped selected tree is always the first entry, ahead of any multifolder
                // nodes.
                result.Nodes.Add(nodes);

                // Multifolder nodes sit at the same level as the root and are always checked. Only
                // their name, check state and multifolder flag are set, so they have no pid or
                // children.
                result.Nodes.AddRange(GenerateMultifolderNodes());
            }
            else
            {
                _logger.Warn("Action GetTreeViewDataAction called with Closed A2SCommunicator. This should not happen.");
            }

            await channel.Send(HubMessageNames.App2Ui.K2U_TreeViewData, result);
        }

        private IEnumerable<TreeViewNode> GenerateMultifolderNodes()
        {
            return _multifolderFeatureContext.GetMultifolderNames()
                .Select(name => new TreeViewNode
                {
                    name = name,
                    checkState = "checked",
                    isMultifolder = true
                });
        }

        /// <summary>
        /// Nodes is set to an empty list, not left null, so the Add and AddRange calls above can
        /// append to it.
        /// </summary>
        private static TreeViewData EmptyTreeViewData()
        {
            return new TreeViewData
            {
                Nodes = new List<TreeViewNode>()
            };
        }
    }
}
