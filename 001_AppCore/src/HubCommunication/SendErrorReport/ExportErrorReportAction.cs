/*
 * Carries out the user's choice for an error report: email it or save it to a path. It then clears
 * the temporary files and tells the UI the archive work is finished.
 */
using App.Core.ErrorReport;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;
using Hub.Common;
using Hub.Common.MessageData.ErrorReport;
using System.Threading.Tasks;

namespace App.Core.HubCommunication.SendErrorReport
{
    public class ExportErrorReportAction : IHubAction
    {
        private readonly IErrorReportController _errorReportController;
        private ILogger _logger;

        public ExportErrorReportAction(IErrorReportController errorReportController, ILogger logger)
        {
            _errorReportController = errorReportController;
            _logger = logger;
        }

        public async Task Execute(HubActionChannel channel)
        {
            var data = channel.GetMessageData<ExportErrorReportData>();
            _logger.Info("ExportErrorReportAction: " + data.UserExportDecision);

            // The decision arrives as a string and is compared with enum names. A value matching
            // neither option exports nothing but still falls through to the cleanup and the
            // finished message.
            if (data.UserExportDecision == ExportDecision.SendPerMail.ToString())
            {
                await this._errorReportController.SendPerMail();
            }
            else if (data.UserExportDecision == ExportDecision.SaveLocally.ToString())
            {
                await this._errorReportController.SaveLocally(data.Path);
            }

            _logger.Info($"ExportErrorReportAction: {data.UserExportDecision} done.");
            // Runs after either export path has completed, and also when no export ran.
            _errorReportController.ClearTempPath();

            await channel.Send(HubMessageNames.App2Ui.ERROR_REPORT_ARCHIVE_CREATION_FINISHED);
        }
    }
}
