/*
 * Checks whether the given file entries fit in the available space.
 */
namespace App.Core.CameraUpload
{
    public interface ICameraUploadSizeChecker
    {
        SizeCheckerResult HasEnoughSpace(ICollection<FileEntry> entries);
    }
}
