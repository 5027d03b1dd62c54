/*
 * Decides whether a device file is skipped and settles a temp file against its final path.
 */
namespace App.Core.CameraUpload
{
    public interface ICameraUploadConflictResolver
    {
        bool ShouldSkipEntry(FileEntry deviceFile, string importFolderPath);

        void ResolveConflict(string tempFilePath, string finalPath, DateTime? mtime);
    }
}
