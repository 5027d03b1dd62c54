/*
 * Lists the media items of an Android backup for restore: the raw JSON for one backup id and media
 * type is downloaded, deserialized into AndroidMediaItems, and each entry is mapped by the shared
 * helper into a RestoreItem with its restore paths and remote path.
 */
using App.Core.BackupAndRestore.Downloading;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System;
using System.Linq;
using Common.Adapter;

namespace App.Core.BackupAndRestore
{
    public class AndroidRestoreItemListProvider : IRestoreItemListProviderStrategy
    {
        private readonly IModelDownloader _modelDownloader;
        private readonly IJsonConvert _jsonConvert;
        private readonly IRestoreItemListProviderHelper _restoreItemListProviderHelper;

        public AndroidRestoreItemListProvider(IModelDownloader modelDownloader, IJsonConvert jsonConvert, IRestoreItemListProviderHelper restoreItemListProviderHelper)
        {
            _modelDownloader = modelDownloader;
            _jsonConvert = jsonConvert;
            _restoreItemListProviderHelper = restoreItemListProviderHelper;
        }

        /// <summary>
        /// Download, deserialize and map run in that order. Only the download receives the
        /// cancellation token, so the synchronous mapping that follows does not observe it.
        /// </summary>
        public async Task<List<RestoreItem>> GetMediaItems(string backupId, MediaType mediaType, CancellationToken ct)
        {
            var jsonData = await _modelDownloader.DownloadMediaItemsByBackupId(ct, backupId, mediaType);
            var androidMediaItems = _jsonConvert.DeserializeObject<AndroidMediaItems>(jsonData);
            return CreateMediaItems(androidMediaItems, backupId, mediaType);
        }

        private List<RestoreItem> CreateMediaItems(AndroidMediaItems androidMediaItems, string backupId, MediaType mediaType)
        {
            // Yields one RestoreItem per downloaded entry, in the order received; an empty Items
            // list gives an empty result.
            return androidMediaItems.Items.Select(ai => _restoreItemListProviderHelper.ConvertToRestoreItem(ai, backupId, mediaType)).ToList();
        }
    }
}
