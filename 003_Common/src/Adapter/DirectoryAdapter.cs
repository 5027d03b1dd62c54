/*
 * Forwards directory operations to System.IO.Directory, running each path through the injected
 * length validator before touching the disk. Exists skips the check, and GetParent checks the
 * parent's full name instead of the input. Directories it returns are wrapped in
 * DirectoryInfoAdapter with the same validator, so anything reached from them is checked as well.
 * The path helper and the directory info factory are used only to work out a selected file or
 * folder name.
 */
using System.IO;
using Common.Adapter.PathTooLongValidator;

namespace Common.Adapter;

//Calls the original System.IO.Directory. This class just wraps it, 
//so that the Directory class can be mocked in tests with an appropriate Mock Framework
public class DirectoryAdapter : IDirectory
{
    private readonly IPath _path;
    private readonly IPathTooLongValidator _pathTooLongValidator;
    private readonly IDirectoryInfoFactory _directoryInfoFactory;

    public DirectoryAdapter(IPath path, IPathTooLongValidator pathTooLongValidator, IDirectoryInfoFactory directoryInfoFactory)
    {
        _path = path;
        _pathTooLongValidator = pathTooLongValidator;
        _directoryInfoFactory = directoryInfoFactory;
    }

    public bool Exists(string path)
    {
        return Directory.Exists(path);
    }

    public IDirectoryInfo CreateDirectory(string path)
    {
        _pathTooLongValidator.ValidateDirPathLength(path);
        return new DirectoryInfoAdapter(Directory.CreateDirectory(path), _pathTooLongValidator);
    }

    // GetDirectories
    public string[] GetAllFolderPathsOfCurrentSyncFolder(string currentSyncPath)
    {
        _pathTooLongValidator.ValidateDirPathLength(currentSyncPath);
        // Recursive: returns every subfolder at any depth, not just the direct children.
        return Directory.GetDirectories(currentSyncPath, "*", SearchOption.AllDirectories);
    }

    // GetFiles
    public string[] GetAllFilePathsOfCurrentSyncFolder(string currentSyncPath)
    {
        _pathTooLongValidator.ValidateDirPathLength(currentSyncPath);
        // Also recursive, listing the files in all nested folders.
        return Directory.GetFiles(currentSyncPath, "*", SearchOption.AllDirectories);
    }

    public void Move(string sourceDirName, string destDirName)
    {
        // Both names are checked before the move starts.
        _pathTooLongValidator.ValidateDirPathLength(sourceDirName);
        _pathTooLongValidator.ValidateDirPathLength(destDirName);
        Directory.Move(sourceDirName, destDirName);
    }

    public IDirectoryInfo? GetParent(string path)
    {
        // Directory.GetParent returns null for a root, and that null is passed on rather than
        // wrapped.
        var directoryInfo = Directory.GetParent(path);
        if (directoryInfo == null)
        {
            return null;
        }
        _pathTooLongValidator.ValidatePathLength(directoryInfo.FullName);
        return new DirectoryInfoAdapter(directoryInfo, _pathTooLongValidator);
    }

    public void Delete(string path)
    {
        _pathTooLongValidator.ValidateDirPathLength(path);
        Directory.Delete(path);
    }

    public void Delete(string path, bool recursive)
    {
        _pathTooLongValidator.ValidateDirPathLength(path);
        Directory.Delete(path, recursive);
    }

    public string[] GetFiles(string path)
    {
        _pathTooLongValidator.ValidateDirPathLength(path);
        return Directory.GetFiles(path);
    }

    public string[] GetFiles(string path, string searchPattern)
    {
        _pathTooLongValidator.ValidateDirPathLength(path);
        // Unlike the one-argument overload, this searches all subfolders; GetFileSystemEntries
        // with a pattern stays at the top level.
        return Directory.GetFiles(path, searchPattern, SearchOption.AllDirectories);
    }

    public IEnumerable<string> EnumerateDirectories(string path)
    {
        _pathTooLongValidator.ValidateDirPathLength(path);
        // The path is checked now, but entries are read lazily as the caller iterates.
        return Directory.EnumerateDirectories(path);
    }

    public IEnumerable<string> EnumerateFileSystemEntries(string path)
    {
        _pathTooLongValidator.ValidateDirPathLength(path);
        return Directory.EnumerateFileSystemEntries(path);
    }

    public string[] GetDirectories(string path)
    {
        _pathTooLongValidator.ValidateDirPathLength(path);
        return Directory.GetDirectories(path);
    }

    public string[] GetFileSystemEntries(string path)
    {
        _pathTooLongValidator.ValidateDirPathLength(path);
        return Directory.GetFileSystemEntries(path);
    }

    public string[] GetFileSystemEntries(string path, string searchPattern)
    {
        _pathTooLongValidator.ValidateDirPathLength(path);
        return Directory.GetFileSystemEntries(path, searchPattern);
    }

    /// <summary>
    /// Returns the last name in a path: the file name, or the folder name when the path ends in a
    /// separator. For example, "C:\Data\a.txt" gives "a.txt" and "C:\Data\Sync\" gives "Sync";
    /// empty input, or a path with no directory part, gives an empty string.
    /// </summary>
    public string GetSelectedFileOrFolderName(string path)
    {
        // The length check runs before the empty test, so it also receives empty input.
        _pathTooLongValidator.ValidatePathLength(path);

        if (string.IsNullOrEmpty(path))
        {
            return string.Empty;
        }

        if (string.IsNullOrEmpty(_path.GetDirectoryName(path)))
        {
            return string.Empty;
        }

        // A trailing separator leaves GetFileName empty; DirectoryInfo.Name ignores that separator
        // and supplies the folder's own name.
        if (string.IsNullOrEmpty(System.IO.Path.GetFileName(path)))
        {
            return _directoryInfoFactory.NewDirectoryInfo(path).Name;
        }

        return System.IO.Path.GetFileName(path);
    }

    public void SetLastWriteTime(string path, DateTime dt)
    {
        _pathTooLongValidator.ValidateDirPathLength(path);
        Directory.SetLastWriteTime(path, dt);
    }
}
