/*
 * Resolves import and temp folder paths and creates a hidden folder if absent.
 */
namespace App.Core.CameraUpload
{
    public interface ICameraUploadPreparer
    {
        string GetImportFolderPath(ImportableDevice device);

        string GetTempFolderPath();

        void CreateHiddenFolderIfNotExists(string path);
    }
}
