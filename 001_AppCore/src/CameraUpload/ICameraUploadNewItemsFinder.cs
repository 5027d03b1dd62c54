/*
 * Picks, from the importable items, those new or changed relative to the import folder.
 */
namespace App.Core.CameraUpload
{
    public interface ICameraUploadNewItemsFinder
    {
        IList<FileEntry> GetNewAndChangedItems(string importFolderPath, IList<FileEntry> importableItems);
    }
}
