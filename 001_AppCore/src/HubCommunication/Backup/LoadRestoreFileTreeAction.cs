/*
 * Builds the restore file tree for a backup in the background and sends it to the UI as
 * BackupFileTreeData. The request's Backup is mapped, a cancellation token is registered under the
 * request's UUID so CancelLoadRestoreFileTreeAction can stop the build, and the tree builder fills
 * the response nodes. A response is always attempted, including an empty one when there is no
 * backup, no files, cancellation or an error.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;
using Hub.Common;
using Hub.Common.MessageData;

#pragma warning disable 4014

namespace App.Core.HubCommunication.Backup
{
    public class LoadRestoreFileTreeAction : IHubAction
    {
        private readonly IBackupDataMapper _dataMapper;
        private readonly IRestoreTreeBuilder _treeBuilder;
        private readonly ILogger _logger;
        private readonly ICancellationService _cancellationService;


        public LoadRestoreFileTreeAction(IBackupDataMapper dataMapper, IRestoreTreeBuilder treeBuilder, ILogger logger,
            ICancellationService cancellationService)
        {
            _dataMapper = dataMapper;
            _treeBuilder = treeBuilder;
            _logger = logger;
            _cancellationService = cancellationService;
        }

        public Task Execute(HubActionChannel channel)
        {
            // BuildTree is started right here and runs synchronously until its first await.
            // Task.Run then awaits the rest, so Execute returns a completed task without waiting
            // for the tree.
            RunTaskInOtherThread(BuildTree(channel));
            return Task.CompletedTask;
        }

        private static void RunTaskInOtherThread(Task task)
        {
            // The returned task is discarded, so nothing observes an exception thrown by BuildTree
            // or by channel.Send.
            Task.Run(async () => await task);
        }

        private async Task BuildTree(HubActionChannel channel)
        {
            LoadRestoreTreeRequest message = channel.GetMessageData<LoadRestoreTreeRequest>();
            var response = new BackupFileTreeData();
            BackupAndRestore.Backup backup = _dataMapper.Map(message.Backup);

            // A null mapping or a backup with zero file metadata skips the build and its token
            // registration, so the UI receives a response whose Nodes were never set.
            if (backup != null && backup.FilesMetaData.Count > 0)
            {
                await BuildTreeCancellable(message, response, backup);
            }

            // This send also runs after a cancelled or failed build, because BuildTreeCancellable
            // catches those exceptions.
            await channel.Send(HubMessageNames.App2Ui.BackupFileTreeData, response);
        }

        private async Task BuildTreeCancellable(LoadRestoreTreeRequest message, BackupFileTreeData response,
            BackupAndRestore.Backup backup)
        {
            // The token is registered under the UUID chosen by the UI, and a cancel request must
            // use that same UUID.
            CancellationToken cancellationToken = _cancellationService.RegisterCancellationToken(message.CancelTokenUuid);

            try
            {
                response.Nodes = await _treeBuilder.BuildTree(backup, cancellationToken);
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation surfaces as an OperationCanceledException thrown from the builder's
                // checkpoints. It is logged only at Debug level, and Nodes keeps its initial
                // value.
                _logger.Debug("LoadRestoreFileTreeAction has been cancelled.", ex);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
            }
        }
    }
}
