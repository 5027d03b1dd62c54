/*
 * Gives the UI a share link for a local path, reusing the share's stored link or creating a new
 * one. Execute first checks the request and the network, then looks up the share and stops with
 * IsExpired when its status is expired. Otherwise it takes the stored Uri, or maps the local path
 * to an API path and creates a link. Every outcome ends with a GetShareLinkResponse sent from the
 * finally block.
 */
using Core.IPC;
using Core.Services;
using System.Threading.Tasks;
using App.Core.Models;
using App.Core.Services;
using App.Core.IPC;
using Common.Adapter;
using Common.Logging;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Shares
{
	public class GetShareLinkAction : IHubAction
	{
		private readonly IShareService _shareService;
		private readonly IShellItemService _shellItemService;
		private readonly IAppToSyncCommunicator _appToSyncCommunicator;
		private readonly INetworkInterface _network;
		private readonly ILogger _logger;
		private readonly IShareCreateOrUpdateService _shareCreateOrUpdateService;

		public GetShareLinkAction(
			IShareService shareService,
			IShellItemService shellItemService,
			IAppToSyncCommunicator appToSyncCommunicator,
			INetworkInterface network,
			ILogger logger,
			IShareCreateOrUpdateService shareCreateOrUpdateService)
		{
			_shareService = shareService;
			_shellItemService = shellItemService;
			_appToSyncCommunicator = appToSyncCommunicator;
			_network = network;
			_logger = logger;
			_shareCreateOrUpdateService = shareCreateOrUpdateService;
		}

		public async Task Execute(HubActionChannel channel)
		{
			var response = new GetShareLinkResponse();
			try
			{
				var request = channel.GetMessageData<GetShareLinkRequest>();
				if (AreRequirementsFulfilled(request, response))
				{
					var share = _shareService.GetByPath(request.Path);
					if (IsExpired(share))
					{
						response.IsExpired = true;
						// This return still passes through the finally block, so a response
						// carrying only IsExpired is sent.
						return;
					}
					response.ShareLink = await GetOrCreateSharelink(share, request);
				}
			}
			catch (ShareException e)
			{
				_logger.Error(e.Message, e);
				// A ShareException reports its own error kind by name, while any other exception
				// is reported as ShareError.Other.
				response.ShareError = e.ShareError.ToString();
				response.IsError = true;
			}
			catch (System.Exception e)
			{
				_logger.Error(e.Message, e);
				response.ShareError = ShareError.Other.ToString();
				response.IsError = true;
			}
			finally
			{
				await channel.Send(HubMessageNames.App2Ui.GetShareLinkResponse, response);
			}
		}

		private bool IsExpired(Share share)
		{
			// A null share has a null status, which does not equal "expired". So a path with no
			// share counts as not expired and goes on to link creation.
			return share?.Status == "expired";
		}

		private async Task<string> GetOrCreateSharelink(Share share, GetShareLinkRequest data)
		{
			var shareLink = share?.Uri;
			if (!string.IsNullOrEmpty(shareLink))
			{
				return shareLink;
			}
			return await CreateShareLink(data.Path, data.IsFolder);
		}

		/// <summary>
		/// Sets exactly one flag when it fails. A null request or blank path is checked first, so a
		/// blank path while offline reports IsEmpty, not IsOffline.
		/// </summary>
		private bool AreRequirementsFulfilled(GetShareLinkRequest request, GetShareLinkResponse response)
		{
			if (request == null || string.IsNullOrWhiteSpace(request.Path))
			{
				response.IsEmpty = true;
				return false;
			}
			if (!_network.GetIsNetworkAvailable())
			{
				response.IsOffline = true;
				return false;
			}
			return true;
		}

		private async Task<string> CreateShareLink(string path, bool isFolder)
		{
			var pathMappingResult = _appToSyncCommunicator.L2RPathMapping(path);
			// If the local path cannot be mapped, the reply carries an empty link with no error
			// flag set.
			if (!pathMappingResult.Succeeded)
			{
				return string.Empty;
			}
			var shareLink = await _shareCreateOrUpdateService.CreateShareLink(pathMappingResult.ApiPath, isFolder);
			_shellItemService.RefreshOverlayIcons(path, false);
			return shareLink;
		}
	}
}
