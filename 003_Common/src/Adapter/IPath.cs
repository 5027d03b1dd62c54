namespace Common.Adapter
{
    public interface IPath
    {
        /// <summary>
        /// Mockable path operations.
        /// </summary>
        char DirectorySeparatorChar { get; }

        /// <summary>
        /// Checks that the destination Folder paths starts with "\\" or ":" or ":/". If so, it's in a network else or local drive.
        /// </summary>
        /// <param name="targetFolder">The Folder path to check against</param>
        /// <returns>True if targeting a network resource, false if it's clearly a locally targeted Directory</returns>
        bool IsInNetwork(string targetFolder);

        /// <summary>
        /// When a later segment is rooted, the earlier segments are dropped.
        /// </summary>
        string Combine(params string[] paths);

        string GetDirectoryName(string path);

        /// <summary>
        /// Creates an empty file on disk and returns its path.
        /// </summary>
        string GetTempFileName();

        string GetTempPath();

        /// <summary>
        /// Returns a name only; nothing is created on disk.
        /// </summary>
        string GetRandomFileName();

        string GetFileName(string fullPath);

        string GetExtension(string fullPath);

        string GetFileNameWithoutExtension(string fullPath);

        /// <summary>
        /// True for rooted paths, including ones that are only drive-relative.
        /// </summary>
        bool IsPathRooted(string path);

        string GetPathRoot(string path);

        string GetFullPath(string path);

        char[] GetInvalidFileNameChars();

        char[] GetInvalidPathChars();
    }
}
