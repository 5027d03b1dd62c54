/*
 * Clears camera upload temp files; it takes no input, so it locates them itself.
 */
namespace App.Core.CameraUpload
{
    public interface ICameraUploadImportCleaner
    {
        void CleanTempFiles();
    }
}
