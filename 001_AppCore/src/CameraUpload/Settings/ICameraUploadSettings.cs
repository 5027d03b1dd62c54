namespace App.Core.CameraUpload.Settings
{
    /// <summary>
    /// The import mode the user chose is kept here.
    /// </summary>
    public interface ICameraUploadSettings
    {
        /// <summary>
        /// Returns the current import behavior, the user has selected, for camera upload import operations.
        /// </summary>
        CameraUploadImportMode GetImportMode();

        /// <summary>
        /// This function sets the current import behavior, the user has selected, for camera upload import operations.
        /// </summary>
        void SetImportMode(CameraUploadImportMode importMode);
    }
}
