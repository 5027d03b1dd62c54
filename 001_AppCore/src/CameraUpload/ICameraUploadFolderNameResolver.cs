/*
 * Gives the import folder name to use for an importable device.
 */
using WpdNet.Lib.Model;

namespace App.Core.CameraUpload
{
    public interface ICameraUploadFolderNameResolver
    {
        string GetCameraUploadImportFolderName(ImportableDevice device);
    }
}
