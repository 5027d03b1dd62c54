/*
 * Deletes one backup on request from the UI. The request's backup data is mapped to the internal
 * backup form and passed to the deletor, then an empty response is sent back.
 */
using System;
using System.Threading.Tasks;
using App.Core.BackupAndRestore;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;
using Hub.Common.MessageData;
using HubMessageNames = Hub.Common.HubMessageNames;

namespace App.Core.HubCommunication.Backup
{
    public class DeleteBackupAction : IHubAction
    {
        private readonly IBackupDeletor _backupDeletor;
        private readonly IBackupDataMapper _mapper;
        private readonly ILogger _logger;

        public DeleteBackupAction(IBackupDeletor backupDeletor, IBackupDataMapper mapper, ILogger logger)
        {
            _backupDeletor = backupDeletor;
            _mapper = mapper;
            _logger = logger;
        }

        public async Task Execute(HubActionChannel channel)
        {
            var request = channel.GetMessageData<DeleteBackupRequest>();
            var response = new DeleteBackupResponse();
            try
            {
                var backup = _mapper.Map(request.Backup);
                await _backupDeletor.DeleteBackup(backup);
            }
            catch (Exception exception)
            {
                _logger.Error(exception.Message, exception);
            }
            // The response says nothing about the outcome: a failed map or delete is only logged,
            // and the same reply is sent either way.
            await channel.Send(HubMessageNames.App2Ui.DeleteBackupResponse, response);
        }
    }
}
