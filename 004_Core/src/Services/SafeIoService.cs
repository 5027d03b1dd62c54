/*
 * Wraps System.IO file and folder calls, the path length check and the native recycle bin call, so
 * that failures inside them are logged as warnings and returned as values. Two private Try helpers
 * do this: one returns whether an action finished, and the other returns a function's result or a
 * given fallback. File system entries are handed out as adapters that share the path length
 * validator.
 */
using Common.Adapter;
using Common.Adapter.PathTooLongValidator;
using Common.Logging;
using Common.Services.NativeMethodsService;

namespace Core.Services;

/// <summary>
/// File system operations that log a failure and report it through their result (false, null or
/// an empty value) instead of throwing.
/// </summary>
public class SafeIoService : ISafeIoService
{
    private readonly IPathTooLongValidator _pathTooLongValidator;
    private readonly INativeMethodsService _nativeMethodsService;
    private readonly ILogger _logger;

    public SafeIoService(IPathTooLongValidator pathTooLongValidator, INativeMethodsService nativeMethodsService, ILogger logger)
    {
        _pathTooLongValidator = pathTooLongValidator;
        _nativeMethodsService = nativeMethodsService;
        _logger = logger;
    }

    /// <summary>
    /// Any exception, not only an IO one, is caught and logged with the given description; the
    /// caller sees only false.
    /// </summary>
    private bool Try(string what, Action action)
    {
        try
        {
            action();
            return true;
        }
        catch (Exception e)
        {
            _logger.Warn(what + " failed", e);
            return false;
        }
    }

    /// <summary>
    /// When func throws, onFailure is returned as it is, so the fallback decides what an empty
    /// result looks like, e.g. 0L for a folder size or an empty list for a listing.
    /// </summary>
    private T Try<T>(string what, Func<T> func, T onFailure)
    {
        try
        {
            return func();
        }
        catch (Exception e)
        {
            _logger.Warn(what + " failed", e);
            return onFailure;
        }
    }

    public bool DeleteFile(string filePath) => Try($"Delete file {filePath}", () => File.Delete(filePath));

    public bool MoveFile(string oldFilePath, string newFilePath) => Try($"Move file {oldFilePath}", () => File.Move(oldFilePath, newFilePath));

    /// <summary>
    /// A missing file gives null without a warning; only an error while reading is logged.
    /// </summary>
    public DateTime? GetFileLastModifiedUtcTime(string path) =>
        Try<DateTime?>($"Read mtime of {path}", () => File.Exists(path) ? File.GetLastWriteTimeUtc(path) : null, null);

    public bool CreateFile(string fileName) => Try($"Create file {fileName}", () => File.Create(fileName).Dispose());

    public bool CreateFile(string fileName, string content) => Try($"Create file {fileName}", () => File.WriteAllText(fileName, content));

    public string ReadAllText(string path) => Try($"Read {path}", () => File.ReadAllText(path), null);

    /// <summary>
    /// The result of Try is dropped, so the caller cannot see whether the delete worked.
    /// </summary>
    public void DeleteFolder(string folder, bool recursively = true) => Try($"Delete folder {folder}", () => Directory.Delete(folder, recursively));

    /// <summary>
    /// Writable when a probe file can be created and removed in the folder; a folder not made yet
    /// is probed in its nearest existing parent, where it would be made.
    /// </summary>
    public bool IsFolderWritable(string path)
    {
        // Walks up to the nearest existing folder: for X:\a\b where only X:\a exists, X:\a is
        // probed. If no ancestor exists, the walk stops at the root, whose parent is null, and X:\
        // is probed.
        var folder = path;
        while (!Directory.Exists(folder) && Path.GetDirectoryName(folder) is { } parent) folder = parent;
        // A random name makes a clash with an existing file unlikely, and the probe is removed
        // again inside the same Try.
        var probe = Path.Combine(folder, Path.GetRandomFileName());
        return Try($"Write probe in {path}", () =>
        {
            File.WriteAllBytes(probe, []);
            File.Delete(probe);
        });
    }

    /// <summary>
    /// Adds up the lengths of all files in every subfolder; any error, such as one unreadable
    /// subfolder, makes the whole size 0.
    /// </summary>
    public long GetFolderSize(string folderName) => Try($"Size of {folderName}",
        () => new DirectoryInfo(folderName).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length), 0L);

    public void SetDirectoryAttributes(string fullPath, FileAttributes directoryAttributes) =>
        Try($"Set attributes of {fullPath}", () => ToAdapter(new DirectoryInfo(fullPath)).Attributes = directoryAttributes);

    public bool MoveFolder(string oldPath, string newPath) => Try($"Move folder {oldPath}", () => Directory.Move(oldPath, newPath));

    public bool CopyFolder(string oldPath, string newPath) => Try($"Copy folder {oldPath}", () => CopyDirectory(oldPath, newPath));

    private static void CopyDirectory(string source, string target)
    {
        Directory.CreateDirectory(target);
        // Files are copied before the subfolders are recursed into. File.Copy does not overwrite,
        // so an existing target file makes the whole copy return false, and what was copied so far
        // stays in place.
        foreach (var file in Directory.GetFiles(source))
        {
            File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
        }

        foreach (var directory in Directory.GetDirectories(source))
        {
            CopyDirectory(directory, Path.Combine(target, Path.GetFileName(directory)));
        }
    }

    /// <summary>
    /// Any failure of the length check counts as too long, not only a path that is too long.
    /// </summary>
    public bool IsPathTooLong(string path) => !ValidatePathLength(path);

    public void SetFileAttributes(string localFilePath, FileAttributes attributes) =>
        Try($"Set attributes of {localFilePath}", () => ToAdapter(new FileInfo(localFilePath)).Attributes = attributes);

    public bool FileExists(string path) => Try($"Look for file {path}", () => File.Exists(path), false);

    public bool DirectoryExists(string path) => Try($"Look for folder {path}", () => Directory.Exists(path), false);

    /// <summary>
    /// A path that is not an existing folder is wrapped as a file, even when no file exists there.
    /// </summary>
    public IFileSystemInfo GetFileSystemInfo(string path) => Try($"Read {path}", () => ToAdapter(
        Directory.Exists(path) ? new DirectoryInfo(path) : new FileInfo(path)), null);

    public IEnumerable<IFileSystemInfo> GetFileSystemInfoOfDir(string fullPath) => Try($"List {fullPath}",
        () => new DirectoryInfo(fullPath).GetFileSystemInfos().Select(ToAdapter).ToList(), new List<IFileSystemInfo>());

    private IFileSystemInfo ToAdapter(FileSystemInfo info) => info is DirectoryInfo directory
        ? new DirectoryInfoAdapter(directory, _pathTooLongValidator)
        : new FileInfoAdapter((FileInfo)info, _pathTooLongValidator);

    public bool ValidatePathLength(string path) => Try($"Check length of {path}", () => _pathTooLongValidator.ValidatePathLength(path));

    /// <summary>
    /// A file name is valid when it is not empty and holds no character the file system forbids.
    /// </summary>
    public bool ValidateFilename(string path)
    {
        var name = Path.GetFileName(path);
        return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
    }

    /// <summary>
    /// Returns true only when creation threw nothing and the folder is found afterwards; that
    /// Directory.Exists call runs outside Try.
    /// </summary>
    public bool EnsureDirectory(string path) => Try($"Create folder {path}", () => Directory.CreateDirectory(path)) && Directory.Exists(path);

    public bool TryMoveToRecycleBin(string path) => Try($"Move {path} to the recycle bin", () => _nativeMethodsService.MoveToRecycleBin(path));
}
