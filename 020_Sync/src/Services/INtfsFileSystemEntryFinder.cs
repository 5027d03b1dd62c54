using System.Collections.Generic;

namespace Sync.Services;

public interface INtfsFileSystemEntryFinder
{
    /// <summary>
    /// Lists the file system entries under the given path. The overload narrows the list with a
    /// search pattern.
    /// </summary>
    IEnumerable<string> FindFileSystemEntries(string path);

    IEnumerable<string> FindFileSystemEntries(string path, string searchPattern);

    string FindFirstFileSystemEntry(string path);

    string FindFirstFileSystemEntry(string path, string searchPattern);

    /// <summary>
    /// Gets the filename (incl. extension, excluding path)
    /// of the passed file path. If the file or directory does not exist, null is
    /// returned.
    /// </summary>
    string FindFileSystemEntryName(string path);
}
