namespace App.Core.CameraUpload.Settings
{
    public enum CameraUploadImportMode
    {
        /// <summary>
        /// The default and initial setting. This means that the importer will import both videos and photos.
        /// </summary>
        PhotosAndVideos,

        /// <summary>
        /// The user will select this import mode from the settings, and the importer will import photo and raw photo image files, and skips
        /// videos.
        /// </summary>
        PhotosOnly
    }
}
