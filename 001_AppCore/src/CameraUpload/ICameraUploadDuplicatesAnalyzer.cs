namespace App.Core.CameraUpload
{
    /// <summary>
    /// Returns the duplicates that were taken out of the list.
    /// </summary>
    public interface ICameraUploadDuplicatesAnalyzer
    {
        /// <summary>
        /// Determines the real existing, but not sanitized file names in the filename tuples.
        /// Also identifies the resulting duplicates, by this mechanism.
        /// </summary>
        IList<FileEntry> RemoveAndListDuplicatedFiles(IList<FileEntry> items);
    }
}
