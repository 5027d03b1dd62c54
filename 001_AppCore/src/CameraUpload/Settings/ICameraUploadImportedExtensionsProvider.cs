/*
 * Returns the file extensions imported under the current import mode.
 */
namespace App.Core.CameraUpload.Settings
{
    public interface ICameraUploadImportedExtensionsProvider
    {
        string[] GetExtensionsForCurrentImportMode();
    }
}
