/*
 * Forwards file operations to System.IO.File and checks each path as a file path with the injected
 * validator before the call; Exists is not checked. Methods that open a stream wrap the FileStream
 * in FileStreamAdapter, and the caller owns that stream and must dispose it. CreateText returns a
 * bare StreamWriter.
 */
using System.IO;
using Common.Adapter.PathTooLongValidator;

namespace Common.Adapter;

//Calls the original System.IO.File. This class just wraps it, 
//so that the File class can be mocked in tests with an appropriate Mock Framework
public class FileAdapter : IFile
{
    private readonly IPathTooLongValidator _pathTooLongValidator;

    public FileAdapter(IPathTooLongValidator pathTooLongValidator)
    {
        _pathTooLongValidator = pathTooLongValidator;
    }

    public bool Exists(string path)
    {
        return File.Exists(path);
    }

    public void SetLastWriteTime(string path, DateTime lastWriteTime)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        // The given time is interpreted as local time.
        File.SetLastWriteTime(path, lastWriteTime);
    }

    public void SetCreationTime(string path, DateTime creationTime)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        File.SetCreationTime(path, creationTime);
    }

    public FileAttributes GetAttributes(string path)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        return File.GetAttributes(path);
    }

    public string ReadAllText(string path)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        // The encoding is detected from a byte order mark, and UTF-8 is used when there is none.
        return File.ReadAllText(path);
    }

    public byte[] ReadAllBytes(string path)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        return File.ReadAllBytes(path);
    }

    public void WriteAllText(string path, string contents)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        // Replaces any existing content and creates the file if needed.
        File.WriteAllText(path, contents);
    }

    public void Delete(string path)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        // File.Delete does not throw when the file is missing, but does throw when its directory
        // is missing.
        File.Delete(path);
    }

    public IFileStream Create(string path)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        // File.Create truncates an existing file, and the returned stream keeps it open until
        // disposed.
        return new FileStreamAdapter(File.Create(path));
    }

    public void Move(string oldPath, string newPath)
    {
        // Both paths are checked before anything moves; File.Move fails if the destination already
        // exists.
        _pathTooLongValidator.ValidateFilePathLength(oldPath);
        _pathTooLongValidator.ValidateFilePathLength(newPath);
        File.Move(oldPath, newPath);
    }

    public void WriteAllBytes(string path, byte[] contents)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        File.WriteAllBytes(path, contents);
    }

    public void Copy(string sourceFileName, string destFileName)
    {
        _pathTooLongValidator.ValidateFilePathLength(sourceFileName);
        _pathTooLongValidator.ValidateFilePathLength(destFileName);
        // Fails if the destination exists; the overwrite overload replaces it instead.
        File.Copy(sourceFileName, destFileName);
    }

    public void Copy(string sourceFileName, string destFileName, bool overwrite)
    {
        _pathTooLongValidator.ValidateFilePathLength(sourceFileName);
        _pathTooLongValidator.ValidateFilePathLength(destFileName);
        File.Copy(sourceFileName, destFileName, overwrite);
    }

    public DateTime GetLastWriteTimeUtc(string path)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        return File.GetLastWriteTimeUtc(path);
    }

    public IFileStream Open(string path, FileMode mode, FileAccess access, FileShare share)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        return new FileStreamAdapter(File.Open(path, mode, access, share));
    }

    public IFileStream Open(string path, FileMode mode)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        // Without access or share arguments, File.Open uses read-write access and no sharing,
        // except in Append mode.
        return new FileStreamAdapter(File.Open(path, mode));
    }

    public StreamWriter CreateText(string fileName)
    {
        _pathTooLongValidator.ValidateFilePathLength(fileName);
        // The writer holds the file open and must be disposed to flush and release it.
        return File.CreateText(fileName);
    }

    public void SetAttributes(string localFilePath, FileAttributes attributes)
    {
        _pathTooLongValidator.ValidateFilePathLength(localFilePath);
        File.SetAttributes(localFilePath, attributes);
    }

    public IFileStream OpenRead(string path)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        return new FileStreamAdapter(File.OpenRead(path));
    }

    public void AppendAllText(string filePath, string message)
    {
        _pathTooLongValidator.ValidateFilePathLength(filePath);
        // Creates the file if it is absent and appends the text as-is, adding no newline.
        File.AppendAllText(filePath, message);
    }
}
