/*
 * Answers a UI request for a file share's settings. Execute reads the requested path, looks up the
 * share, and builds the settings through a factory that uses this action's share service. It then
 * sends them as FileShareSettings. Any exception during lookup or building is logged and replaced
 * by error-marked settings, so the UI still gets a reply.
 */
using System.Threading.Tasks;
using App.Core.Models;
using App.Core.Services;
using Common.Logging;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Shares
{
	public class GetFileShareSettingsAction : IHubAction
	{
		private readonly IShareService _shareService;
		private readonly ILogger _logger;
		private readonly FileShareSettingsFactory _fileShareSettingsFactory;

		public GetFileShareSettingsAction(IShareService shareService, ILogger logger)
		{
			_shareService = shareService;
			_logger = logger;
			_fileShareSettingsFactory = new FileShareSettingsFactory(shareService);
		}

		public async Task Execute(HubActionChannel channel)
		{
			FileShareSettingsData fileShareSettings;
			// The request is read before the try block, so a failed cast here is not turned into
			// an error reply.
			GetFileShareSettingsRequest fileShareSettingsRequest = channel.GetMessageData<GetFileShareSettingsRequest>();
			try
			{
				Share share = _shareService.GetByPath(fileShareSettingsRequest.Path);
				fileShareSettings = await GetFileShareSettings(share);
			}
			catch (System.Exception e)
			{
				_logger.Error(e.Message, e);
				fileShareSettings = FileShareSettingsFactory.CreateFileShareSettingsDataWithError();
			}
			await channel.Send(HubMessageNames.App2Ui.FileShareSettings, fileShareSettings);
		}

		private async Task<FileShareSettingsData> GetFileShareSettings(Share share)
		{
			return await _fileShareSettingsFactory.CreateFileShareSettingsData(share);
		}
	}
}
