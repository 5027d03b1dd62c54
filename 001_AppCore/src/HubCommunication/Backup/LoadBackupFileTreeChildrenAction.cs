/*
 * Loads the child nodes of one folder in the backup file tree for the UI. The path and check state
 * arrive in the request, and the same message object is sent back with its Nodes filled in.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;
using Hub.Common.MessageData;
using HubMessageNames = Hub.Common.HubMessageNames;

namespace App.Core.HubCommunication.Backup
{
    public class LoadBackupFileTreeChildrenAction : IHubAction
    {
        private readonly IBackupFileTreeViewBuilder _treeViewBuilder;
        private readonly ILogger _logger;

        public LoadBackupFileTreeChildrenAction(IBackupFileTreeViewBuilder treeViewBuilder, ILogger logger)
        {
            _treeViewBuilder = treeViewBuilder;
            _logger = logger;
        }

        public async Task Execute(HubActionChannel channel)
        {
            var messageData = channel.GetMessageData<BackupFileTreePathData>();

            try
            {
                messageData.Nodes = _treeViewBuilder.LoadNodesForPath(messageData.Path, messageData.CheckState);
            }
            catch (Exception exception)
            {
                _logger.Debug("Failed to Load Children in LoadBackupFileTreeChildrenAction", exception);
                // On failure the reply still goes out, with an empty node list so the UI shows no
                // children; the error is logged only at debug level.
                messageData.Nodes = new List<BackupTreeNode>();
            }

            await channel.Send(HubMessageNames.App2Ui.BackupFileTreeNodesDataResponse, messageData);
        }
    }
}
