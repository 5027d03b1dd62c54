namespace App.Core.CameraUpload
{
    public interface ICameraUploadTransferManagerInvariantChecker
    {
        /// <summary>
        /// Returns true, if not enough space is available.
        /// </summary>
        bool NotEnoughSpaceAvailable(FileEntry newFile);

        /// <summary>
        /// Returns true, if the temp folder is not writable, or contains embedded files which is not a good sign.
        /// </summary>
        bool BadImportConditionsApply(string tempFolder);
    }
}
