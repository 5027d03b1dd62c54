/*
 * Applies share settings edited in the UI and always replies with ShareUpdated. Execute passes the
 * share id, lifetime in seconds, password, writability and download count to the create-or-update
 * service. A ShareException reports its own error kind and any other exception reports
 * ShareError.Other; both set HasError.
 */
using App.Core.Services;
using Common.Logging;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common;
using Hub.Common.MessageData;
using System.Threading.Tasks;

namespace App.Core.HubCommunication.Shares
{
	public class UpdateShareAction : IHubAction
	{
		private readonly ILogger _logger;
		private readonly IShareCreateOrUpdateService _shareCreateOrUpdateService;

		public UpdateShareAction(ILogger logger, IShareCreateOrUpdateService shareCreateOrUpdateService)
		{
			_logger = logger;
			_shareCreateOrUpdateService = shareCreateOrUpdateService;
		}

		public async Task Execute(HubActionChannel channel)
		{
			var response = new UpdateShareResponse();
			ShareSettingsData settingsData = channel.GetMessageData<ShareSettingsData>();
			try
			{
				await Update(settingsData);
			}
			catch (ShareException e)
			{
				_logger.Error(e.Message, e);
				response.ShareError = e.ShareError.ToString();
				response.HasError = true;
			}
			catch (System.Exception e)
			{
				_logger.Error(e.Message, e);
				response.ShareError = ShareError.Other.ToString();
				response.HasError = true;
			}
			await channel.Send(HubMessageNames.App2Ui.ShareUpdated, response);
		}

		private async Task Update(ShareSettingsData settingsData)
		{
			// The updated share returned by the service is discarded, so the reply carries only
			// error information.
			await _shareCreateOrUpdateService.UpdateShare(
				settingsData.IsFolder,
				settingsData.ShareId,
				settingsData.ValidityInDays.GetInSeconds(),
				settingsData.Password.Pwd,
				settingsData.Password.HasPwd,
				settingsData.IsWritable,
				settingsData.RemainingDownloads.GetDownloadCount());
		}
	}
}
