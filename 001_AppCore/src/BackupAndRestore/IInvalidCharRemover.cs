namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Drops the characters this system does not allow in file names.
    /// </summary>
    public interface IInvalidCharRemover
    {
        string RemoveInvalidFileNameChars(string fileName);

        /// <summary>
        /// Cleans each part of a path; '/' and '\' both separate parts, and the result uses this
        /// system's separator.
        /// </summary>
        string RemoveInvalidRelativePathChars(string relativePath);
    }
}
