/*
 * Builds the file-share settings sent to the UI. The common fields come from the base factory, and
 * the remaining-download limit is fetched from the API through the share service. A static helper
 * returns an error-marked instance for callers whose lookup failed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Core.Models;
using App.Core.Services;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Shares
{
	public class FileShareSettingsFactory : ShareSettingsFactoryBase
	{
		readonly IShareService _shareService;

		public FileShareSettingsFactory(IShareService shareService)
		{
			_shareService = shareService;
		}

		public async Task<FileShareSettingsData> CreateFileShareSettingsData(Share share)
		{
			var fileShareSettingsData = CreateBaseShareSettingsData<FileShareSettingsData>(share);
			var remainingDownloadCount = await GetRemainingDownloadCountFromApi(share);
			// A null count means the share has no download limit, so IsActive is false and
			// DownloadCount falls back to 0. A count of 5 gives IsActive true and DownloadCount 5.
			fileShareSettingsData.RemainingDownloads = new RemainingDownloads()
			{
				IsActive = remainingDownloadCount.HasValue,
				DownloadCount = remainingDownloadCount.GetValueOrDefault()
			};
			return fileShareSettingsData;
		}

		public static FileShareSettingsData CreateFileShareSettingsDataWithError()
		{
			return CreateShareSettingsDataWithError<FileShareSettingsData>();
		}

		private async Task<long?> GetRemainingDownloadCountFromApi(Share share)
		{
			return await _shareService.GetRemainingDownloadCountFromApi(share.ShareId);
		}
	}
}
