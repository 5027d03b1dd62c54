/*
 * Builds folder-share settings for the UI from the base fields plus two writability flags.
 * IsWritable comes from the local share record, and CanBeWritable comes from the API's metadata
 * for the share path, fetched with an access token. A static helper returns an error-marked
 * instance instead.
 */
using Core.API;
using App.Core.Models;
using System.Net.Http;
using System.Threading.Tasks;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Shares
{
	public class FolderShareSettingsFactory : ShareSettingsFactoryBase
	{
		readonly IApiService _apiService;

		public FolderShareSettingsFactory(IApiService apiService)
		{
			_apiService = apiService;
		}

		public async Task<FolderShareSettingsData> CreateFolderShareSettingsData(Share share)
		{
			var folderShareSettingsData = CreateBaseShareSettingsData<FolderShareSettingsData>(share);
			folderShareSettingsData.IsWritable = share.Writable;
			folderShareSettingsData.CanBeWritable = await GetCanBeWritable(share.Path);
			return folderShareSettingsData;
		}

		public static FolderShareSettingsData CreateFolderShareSettingsDataWithError()
		{
			return CreateShareSettingsDataWithError<FolderShareSettingsData>();
		}

		private async Task<bool> GetCanBeWritable(string sharePath)
		{
			var getMetadataResponse = await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(string.Empty, sharePath));
			return getMetadataResponse.Writable;
		}
	}
}
