namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Adds an item to the remote files.json by writing it over the list's closing, instead of
    /// uploading the whole file again.
    /// </summary>
    public interface IFilesJsonPatchingHelper
    {
        /// <summary>
        /// Where the list's closing stands in the files.json the model serializes to.
        /// </summary>
        long GetInitialOffset(Files files);

        /// <summary>
        /// The item, after a comma unless it is the first, followed by the closing again; the
        /// model must not hold the item yet.
        /// </summary>
        FilesJsonPatchingData GetPatchingData(Files files, BackupItem backupItem);

        /// <summary>
        /// How far the closing moves with the patch.
        /// </summary>
        long GetOffsetIncrement(FilesJsonPatchingData patchingData);
    }
}
