/*
 * Converts Android or iOS media items into restore items, tagging each with its backup id and
 * media type.
 */
namespace App.Core.BackupAndRestore
{
    public interface IRestoreItemListProviderHelper
    {
        RestoreItem ConvertToRestoreItem(AndroidMediaItem item, string backupId, MediaType mediaType);

        RestoreItem ConvertToRestoreItem(IosMediaItem item, string backupId, MediaType mediaType);
    }
}
