/*
 * Sends the UI the list of recorded restore errors, each as its error kind's name and the local
 * path it applies to.
 */
using System.Linq;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.ErrorHandling;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common.MessageData;
using HubMessageNames = Hub.Common.HubMessageNames;

namespace App.Core.HubCommunication.Backup
{
    public class GetRestoreErrorsAction : IHubAction
    {
        private readonly IErrorController _errorController;

        public GetRestoreErrorsAction(IErrorController errorController)
        {
            _errorController = errorController;
        }

        public async Task Execute(HubActionChannel channel)
        {
            var response = new GetRestoreErrorsResponse
            {
                Errors = _errorController.GetRestoreErrors().Select(e => new ErrorData
                {
                    Reason = e.OperationExecutionError.ToString(),
                    Path = e.LocalPath
                }).ToList()
            };

            await channel.Send(HubMessageNames.App2Ui.RestoreErrorsResponse, response);
        }
    }
}
