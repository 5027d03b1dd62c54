/*
 * Answers a UI request for a folder share's settings, in the same shape as the file variant. The
 * share is looked up by path, and a missing share yields error-marked settings without any API
 * call. Otherwise the factory adds writability from the API. Exceptions are logged and also become
 * error-marked settings before the reply is sent as FolderShareSettings.
 */
using System.Threading.Tasks;
using App.Core.Services;
using Common.Logging;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common;
using Hub.Common.MessageData;
using Core.API;
using App.Core.Models;

namespace App.Core.HubCommunication.Shares
{
	public class GetFolderShareSettingsAction : IHubAction
	{
		private readonly IShareService _shareService;
		private readonly ILogger _logger;
		private readonly FolderShareSettingsFactory _folderShareSettingsFactory;

		public GetFolderShareSettingsAction(IShareService shareService, ILogger logger, IApiService apiService)
		{
			_shareService = shareService;
			_logger = logger;
			_folderShareSettingsFactory = new FolderShareSettingsFactory(apiService);
		}

		public async Task Execute(HubActionChannel channel)
		{
			FolderShareSettingsData folderShareSettings;
			GetFolderShareSettingsRequest folderShareSettingsRequest = channel.GetMessageData<GetFolderShareSettingsRequest>();
			try
			{
				Share share = _shareService.GetByPath(folderShareSettingsRequest.Path);
				folderShareSettings = await GetFolderShareSettings(share);
			}
			catch (System.Exception e)
			{
				_logger.Error(e.Message, e);
				folderShareSettings = FolderShareSettingsFactory.CreateFolderShareSettingsDataWithError();
			}
			await channel.Send(HubMessageNames.App2Ui.FolderShareSettings, folderShareSettings);
		}

		private async Task<FolderShareSettingsData> GetFolderShareSettings(Share share)
		{
			// A null share is answered with error-marked settings rather than passed to the
			// factory, which reads the share's fields.
			if (share == null)
			{
				return FolderShareSettingsFactory.CreateFolderShareSettingsDataWithError();
			}
			return await _folderShareSettingsFactory.CreateFolderShareSettingsData(share);
		}
	}
}
