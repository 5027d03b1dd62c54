using App.Core.CameraUpload.Models;

namespace App.Core.CameraUpload
{
    /// <summary>
    /// Needs a device whose content has already been loaded.
    /// </summary>
    public interface ICameraUploadMainProcessImportExecutor
    {
        /// <summary>
        /// This method cares about the file import. This means, we cannot use this method without
        /// limitation to test only one small part of the process. It is right, but this is the cost that we pay for
        /// nice progress reporting on the UI.
        /// </summary>
        Task ExecuteFileImport(FullyLoadedWpd loadedWpd);
    }
}
