/*
 * Creates and updates shares on the API, choosing between folder shares and file share links.
 * Creation fills in the share service's defaults for lifetime, download limit or writability, and
 * returns the new Uri. Updates pass the UI's lifetime and password, plus writability for folders
 * or a download limit for files, and return the updated Share.
 */
using App.Core.Models;
using App.Core.Services;
using Core.API;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace App.Core.HubCommunication.Shares
{
	public class ShareCreateOrUpdateService : IShareCreateOrUpdateService
	{
		private readonly IShareService _shareService;

		public ShareCreateOrUpdateService(IShareService shareService)
		{
			_shareService = shareService;
		}

		public async Task<string> CreateShareLink(string apiPath, bool isFolder)
		{
			// The explicit Func wrapper gives the conditional a delegate type, since two bare
			// method groups have none. The chosen method is then called with apiPath.
			return await (isFolder ? CreateFolderShareLink : new Func<string, Task<string>>(CreateFileShareLink))(apiPath);
		}

		private async Task<string> CreateFileShareLink(string apiPath)
		{
			var share = await _shareService.CreateOrUpdateShareLinkOnApi(new CreateSharelink(apiPath, _shareService.DefaultTTL, _shareService.DefaultMaxDownloads, string.Empty));
			return share.Uri;
		}

		private async Task<string> CreateFolderShareLink(string apiPath)
		{
			var share = await _shareService.CreateOrUpdateShareOnApi(new CreateShare(apiPath, _shareService.DefaultTTL, _shareService.DefaultWritable, "", ""));
			return share.Uri;
		}

		public async Task<Share> UpdateShare(
			bool isFolder, 
			string shareId, 
			double? ttl, 
			string password, bool hasPassword,
			bool writable,
			long? maxDownloads)
		{
			// Only the selected branch is evaluated, so a folder update ignores maxDownloads and a
			// file update ignores writable. The returned delegate is then invoked with the
			// arguments both kinds share.
			return await (isFolder ? UpdateFolderlink(writable) : UpdateFilelink(maxDownloads))(shareId, ttl, password, hasPassword);
		}

		private Func<string, double?, string, bool, Task<Share>> UpdateFolderlink(bool isWriteable)
		{
			return async (shareId, ttl, pwd, usePwd) =>
			{
				var updateShare = new UpdateShare(shareId, ttl, pwd, usePwd, isWriteable);

				var share = await _shareService.CreateOrUpdateShareOnApi(updateShare);
				return share;
			};
		}

		private Func<string, double?, string, bool, Task<Share>> UpdateFilelink(long? maxDownloads)
		{
			return async (shareId, ttl, pwd, usePwd) =>
			{
				var updateShare = new UpdateSharelink(shareId, ttl, maxDownloads, pwd, usePwd);

				var share = await _shareService.CreateOrUpdateShareLinkOnApi(updateShare);
				return share;
			};
		}
	}
}
