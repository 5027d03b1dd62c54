namespace App.Core.Adapter;

/// <summary>
/// Whole-directory file operations, wrapped so that callers can be tested with a substitute.
/// </summary>
public interface IFileSystem
{
    /// <summary>
    /// Copies the directory's content, subfolders included, into the destination, creating it; a
    /// file that already stands there is not overwritten but fails the copy.
    /// </summary>
    void CopyDirectory(string sourceDirectoryName, string destinationDirectoryName);
}
