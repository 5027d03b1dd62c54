/*
 * Lists the backups that already exist and sends them to the UI in message form, each one mapped
 * through the backup data mapper.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;
using Hub.Common.MessageData;
using HubMessageNames = Hub.Common.HubMessageNames;

namespace App.Core.HubCommunication.Backup
{
    public class GetExistingBackupsAction : IHubAction
    {
        private readonly IExistingBackupExplorer _existingBackupExplorer;
        private readonly IBackupDataMapper _mapper;
        private readonly ILogger _logger;

        public GetExistingBackupsAction(IExistingBackupExplorer existingBackupExplorer, IBackupDataMapper mapper, ILogger logger)
        {
            _existingBackupExplorer = existingBackupExplorer;
            _mapper = mapper;
            _logger = logger;
        }

        public async Task Execute(HubActionChannel channel)
        {
            var response = new GetExistingBackupsResponse();
            try
            {
                // A new CancellationToken is the default token, which can never be cancelled, so
                // the lookup always runs to completion.
                var backups = await _existingBackupExplorer.GetExistingBackups(new CancellationToken());
                response.Backups = backups.Select(b => _mapper.Map(b)).ToList();
            }
            catch (Exception exception)
            {
                _logger.Error(exception.Message, exception);
            }
            finally
            {
                // Sending in finally means the UI gets a response even after a failed lookup, with
                // Backups left as the new response set it. An exception from Send itself is not
                // caught here.
                await channel.Send(HubMessageNames.App2Ui.GetExistingBackupsResponse, response);
            }
        }
    }
}
