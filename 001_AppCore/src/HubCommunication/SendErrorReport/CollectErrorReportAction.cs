/*
 * Gathers error-report data when the UI asks for it, then tells the UI whether the result is small
 * enough to send by mail. Execute prepares the temp location, awaits the collection, and only then
 * reads the controller's size flag, so the ErrorReportSize reply describes the data just
 * collected.
 */
using App.Core.ErrorReport;
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common;
using Hub.Common.MessageData.ErrorReport;

namespace App.Core.HubCommunication.SendErrorReport
{
	public class CollectErrorReportAction : IHubAction
	{
		private readonly IErrorReportController _errorReportController;

		public CollectErrorReportAction(IErrorReportController errorReportController)
		{
			_errorReportController = errorReportController;
		}

		public async Task Execute(HubActionChannel channel)
		{
			_errorReportController.PrepareTempPath();
			await _errorReportController.CollectDataForBugReport();
			await channel.Send(HubMessageNames.App2Ui.ErrorReportSize, CreateResponseData());
		}

		private ErrorReportSizeData CreateResponseData()
		{
			bool dataIsWithinLimits = _errorReportController.DataIsWithinLimits;
			return new ErrorReportSizeData() { CanBeSendPerMail = dataIsWithinLimits };
		}
	}
}
