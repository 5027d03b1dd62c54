/*
 * Sends the UI the current list of backup errors, each reduced to its error kind as text and the
 * local path it concerns.
 */
using System.Linq;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.ErrorHandling;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common.MessageData;
using HubMessageNames = Hub.Common.HubMessageNames;

namespace App.Core.HubCommunication.Backup
{
    public class GetBackupErrorsAction : IHubAction
    {
        private readonly IErrorController _errorController;

        public GetBackupErrorsAction(IErrorController errorController)
        {
            _errorController = errorController;
        }

        public async Task Execute(HubActionChannel channel)
        {
            var response = new GetBackupErrorsResponse
            {
                Errors = _errorController.GetBackupErrors().Select(e => new ErrorData
                {
                    Reason = e.OperationExecutionError.ToString(),
                    Path = e.LocalPath
                }).ToList()
            };

            await channel.Send(HubMessageNames.App2Ui.BackupErrorsResponse, response);
        }
    }
}
