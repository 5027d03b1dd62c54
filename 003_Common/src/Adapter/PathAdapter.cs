/*
 * Forwards each call to System.IO.Path, except in three places. GetDirectoryName and GetFullPath
 * first pass the path to the injected length validator, and IsInNetwork adds its own UNC and
 * drive-type test.
 */
using System.IO;
using Common.Adapter.PathTooLongValidator;

namespace Common.Adapter;

// Calls System.IO.Path, so that callers can be tested without the real file system.
public class PathAdapter : IPath
{
    private readonly IPathTooLongValidator _pathTooLongValidator;

    public PathAdapter(IPathTooLongValidator pathTooLongValidator)
    {
        _pathTooLongValidator = pathTooLongValidator;
    }

    public char DirectorySeparatorChar => Path.DirectorySeparatorChar;

    /// <summary>
    /// A UNC path, or a path on a drive the system reports as a network drive.
    /// </summary>
    public bool IsInNetwork(string targetFolder)
    {
        // Both slash forms count, so "\\server\share" and "//server/share" are network paths
        // without any drive lookup.
        if (targetFolder.StartsWith(@"\\") || targetFolder.StartsWith("//"))
        {
            return true;
        }

        // A relative path has an empty root and gives false; "C:\data" gives root "C:\", whose
        // drive type decides.
        var root = Path.GetPathRoot(targetFolder);
        return !string.IsNullOrEmpty(root) && new DriveInfo(root).DriveType == DriveType.Network;
    }

    /// <summary>
    /// No length check here, unlike GetDirectoryName and GetFullPath.
    /// </summary>
    public string Combine(params string[] paths) => Path.Combine(paths);

    public string GetDirectoryName(string path)
    {
        // The length check runs before Path is called; what a too-long path leads to is up to the
        // validator.
        _pathTooLongValidator.ValidatePathLength(path);
        return Path.GetDirectoryName(path);
    }

    public string GetTempFileName() => Path.GetTempFileName();

    public string GetTempPath() => Path.GetTempPath();

    public string GetRandomFileName() => Path.GetRandomFileName();

    public string GetFileName(string fullPath) => Path.GetFileName(fullPath);

    public string GetExtension(string fullPath) => Path.GetExtension(fullPath);

    public string GetFileNameWithoutExtension(string fullPath) => Path.GetFileNameWithoutExtension(fullPath);

    public bool IsPathRooted(string path) => Path.IsPathRooted(path);

    public string GetPathRoot(string path) => Path.GetPathRoot(path);

    public string GetFullPath(string path)
    {
        _pathTooLongValidator.ValidatePathLength(path);
        return Path.GetFullPath(path);
    }

    public char[] GetInvalidFileNameChars() => Path.GetInvalidFileNameChars();

    public char[] GetInvalidPathChars() => Path.GetInvalidPathChars();
}
