/*
 * Converts downloaded phone media entries into RestoreItems. For both platforms the remote path is
 * the backup's media directory for the media type plus fingerprint and extension, and the item is
 * always a file. The restore locations differ. An Android entry gets one path per recorded device
 * path, rebuilt as a backslash path under the media type's root folder. An iOS entry goes into
 * each of its albums, or into the root folder when it has none, named after its id.
 */
using Common.IoC;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Adapter;

namespace App.Core.BackupAndRestore
{
    public class RestoreItemListProviderHelper : IRestoreItemListProviderHelper
    {
        private readonly IBackupRemotePathProvider _backupRemotePathProvider;
        private readonly IMediaTypeNameProvider _mediaTypeNameProvider;
        private readonly IInvalidCharRemover _invalidCharRemover;

        public RestoreItemListProviderHelper(IBackupRemotePathProvider backupRemotePathProvider, IMediaTypeNameProvider mediaTypeNameProvider, IInvalidCharRemover invalidCharRemover)
        {
            _backupRemotePathProvider = backupRemotePathProvider;
            _mediaTypeNameProvider = mediaTypeNameProvider;
            _invalidCharRemover = invalidCharRemover;
        }

        public RestoreItem ConvertToRestoreItem(AndroidMediaItem item, string backupId, MediaType mediaType)
        {
            return new RestoreItem
            {
                RestoreType = RestoreType.File,
                FileSystemType = FileSystemType.File,
                SizeInBytes = item.SizeInBytes,
                RelativeRestorePaths = GetRelativeRestorePaths(item, mediaType).ToList(),
                ApiPath = GetApiPath(backupId, item, mediaType)
            };
        }

        public RestoreItem ConvertToRestoreItem(IosMediaItem item, string backupId, MediaType mediaType)
        {
            return new RestoreItem
            {
                RestoreType = RestoreType.File,
                FileSystemType = FileSystemType.File,
                SizeInBytes = item.SizeInBytes,
                RelativeRestorePaths = GetRelativeRestorePaths(item, mediaType),
                ApiPath = GetApiPath(backupId, item, mediaType)
            };
        }

        private string GetApiPath(string backupId, AndroidMediaItem androidMediaItem, MediaType mediaType)
        {
            // This is plain concatenation with no separator inserted: with fingerprint abc and
            // extension jpg, the result is the directory path followed directly by abc.jpg.
            return _backupRemotePathProvider.GetMediaDirectoryPathForBackupId(backupId, mediaType) + androidMediaItem.Fingerprint + "." + androidMediaItem.FileExtension;
        }

        private IEnumerable<string> GetRelativeRestorePaths(AndroidMediaItem mediaItem, MediaType mediaType)
        {
            var result = new List<string>();
            // An entry with several device paths yields one restore location each; an empty Paths
            // list yields none.
            foreach (var pathInfo in mediaItem.Paths)
            { 
                var rootDirectoryName = _mediaTypeNameProvider.GetRestoreRootDirectoryName(mediaType);
                // Example: /DCIM/Camera/img.jpg becomes DCIM\Camera\img.jpg, which is then cleaned
                // of invalid characters and placed under the root folder name.
                var localPath = ConvertToLocalPath(pathInfo);
                var cleanedLocalPath = _invalidCharRemover.RemoveInvalidRelativePathChars(localPath);
                var combinedPath = Path.Combine(rootDirectoryName, cleanedLocalPath);
                result.Add(combinedPath);
            }

            return result;
        }

        private static string ConvertToLocalPath(string remotePath)
        {
            // A null remote path yields null rather than throwing; stripping the leading slash
            // keeps the result relative.
            return remotePath?.TrimStart('/').Replace('/', '\\');
        }

        private string GetApiPath(string backupId, IosMediaItem iosMediaItem, MediaType mediaType)
        {
            return _backupRemotePathProvider.GetMediaDirectoryPathForBackupId(backupId, mediaType) + iosMediaItem.Fingerprint + "." + iosMediaItem.FileExtension;
        }

        private List<string> GetRelativeRestorePaths(IosMediaItem iosMediaItem, MediaType mediaType)
        {
            // Exactly one of the two branches applies, and either way the result holds at least
            // one path.
            if(ImageHasNoAlbum(iosMediaItem))
            {
                return GetRelativeRestorePathForImageWithNoAlbum(iosMediaItem, mediaType);
            }

            return GetRelativeRestorePathsForImageWithAlbums(iosMediaItem, mediaType);
        }

        private static bool ImageHasNoAlbum(IosMediaItem iosMediaItem)
        {
            return iosMediaItem.PathDictionary.Albums.Count == 0;
        }

        private List<string> GetRelativeRestorePathsForImageWithAlbums(IosMediaItem iosMediaItem, MediaType mediaType)
        {
            var paths = new List<string>();
            foreach (var album in iosMediaItem.PathDictionary.Albums)
            {
                // Example: album Trips with id X1 and extension heic gives root\Trips\X1.heic,
                // with the album text cleaned as a relative path.
                var restorePath = Path.Combine(_mediaTypeNameProvider.GetRestoreRootDirectoryName(mediaType), GetCleanAlbumPath(album), GetFileName(iosMediaItem));
                paths.Add(restorePath);
            }

            return paths;
        }

        private List<string> GetRelativeRestorePathForImageWithNoAlbum(IosMediaItem iosMediaItem, MediaType mediaType)
        {
            var rootDirectoryName = _mediaTypeNameProvider.GetRestoreRootDirectoryName(mediaType);
            return new List<string> { Path.Combine(rootDirectoryName, GetFileName(iosMediaItem)) };
        }

        private string GetCleanAlbumPath(string albumPath)
        {
            return _invalidCharRemover.RemoveInvalidRelativePathChars(albumPath);
        }

        private string GetFileName(IosMediaItem iosMediaItem)
        {
            // Only the id is cleaned; the extension is appended as given, after the dot.
            return _invalidCharRemover.RemoveInvalidFileNameChars(iosMediaItem.Id) + "." + iosMediaItem.FileExtension;
        }
    }
}
