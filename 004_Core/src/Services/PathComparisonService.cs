namespace Core.Services;

/// <summary>
/// Compares local paths by their full form, ignoring a trailing separator and, as the file
/// systems the app runs on do, letter case.
/// </summary>
public class PathComparisonService : IPathComparisonService
{
    public bool IsSubPath(string basePath, string pathToCheck)
    {
        var basePrefix = Normalize(basePath) + Path.DirectorySeparatorChar;
        return (Normalize(pathToCheck) + Path.DirectorySeparatorChar).StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase);
    }

    public bool IsSameHardDrive(string firstPath, string secondPath) =>
        string.Equals(Path.GetPathRoot(Path.GetFullPath(firstPath)), Path.GetPathRoot(Path.GetFullPath(secondPath)), StringComparison.OrdinalIgnoreCase);

    private static string Normalize(string path) => Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
}
