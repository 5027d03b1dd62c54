/*
 * Lists the media items of an iOS backup for restore by downloading the JSON for one backup id and
 * media type, deserializing it into IosMediaItems and mapping each entry through the shared
 * helper, whose iOS overload places items by album.
 */
using App.Core.BackupAndRestore.Downloading;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Common.Adapter;
using System.Linq;

namespace App.Core.BackupAndRestore
{
    public class IosRestoreItemListProvider : IRestoreItemListProviderStrategy
    {
        private readonly IModelDownloader _modelDownloader;
        private readonly IJsonConvert _jsonConvert;
        private readonly IRestoreItemListProviderHelper _restoreItemListProviderHelper;

        public IosRestoreItemListProvider(IModelDownloader modelDownloader, IJsonConvert jsonConvert, IRestoreItemListProviderHelper restoreItemListProviderHelper)
        {
            _modelDownloader = modelDownloader;
            _jsonConvert = jsonConvert;
            _restoreItemListProviderHelper = restoreItemListProviderHelper;
        }

        /// <summary>
        /// Only the download receives the token; deserialization and mapping run synchronously
        /// after it completes.
        /// </summary>
        public async Task<List<RestoreItem>> GetMediaItems(string backupId, MediaType mediaType, CancellationToken ct)
        {
            var jsonData = await _modelDownloader.DownloadMediaItemsByBackupId(ct, backupId, mediaType);
            var iosMediaItems = _jsonConvert.DeserializeObject<IosMediaItems>(jsonData);
            return CreateRestoreItemList(iosMediaItems, backupId, mediaType);
        }

        private List<RestoreItem> CreateRestoreItemList(IosMediaItems iosMediaItems, string backupId ,MediaType mediaType)
        {
            // Produces exactly one RestoreItem per entry, even when that item lands in several
            // album folders; the extra locations are kept in its RelativeRestorePaths.
            return iosMediaItems.Items.Select(ai => _restoreItemListProviderHelper.ConvertToRestoreItem(ai, backupId , mediaType)).ToList();
        }
    }
}
