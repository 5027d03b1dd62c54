/*
 * Answers the UI with a summary of error state: whether backup errors exist, whether restore
 * errors exist, and whether any recorded restore error is an insufficient disk space error.
 */
using System.Linq;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.ErrorHandling;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Enumerations;
using Hub.Common.MessageData;
using HubMessageNames = Hub.Common.HubMessageNames;

namespace App.Core.HubCommunication.Backup
{
    public class GetErrorsAction : IHubAction
    {
        private readonly IErrorController _errorController;

        public GetErrorsAction(IErrorController errorController)
        {
            _errorController = errorController;
        }

        public async Task Execute(HubActionChannel channel)
        {
            var response = new GetErrorInfoResponse
            {
                HasBackupErrors = _errorController.HasBackupErrors,
                HasRestoreErrors = _errorController.HasRestoreErrors,
                HasInsufficientSpaceError =
                    _errorController.GetRestoreErrors()
                        .Any(e => e.OperationExecutionError == OperationExecutionError.InsufficientDiscSpace)
            };

            await channel.Send(HubMessageNames.App2Ui.GetErrorInfoResponse, response);
        }
    }
}
