using Common.Adapter.PathTooLongValidator;

namespace Common.Adapter;

// This wraps the SytemFileInfo class
// It holds a SystemFileInfo for the current object
// Most methods delegate the call to the embedded instance
public class FileInfoAdapter : FileSystemInfoAdapter, IFileInfo
{
    private FileInfo FileInfo => (FileInfo)base.FileSystemInfo;

    private readonly IPathTooLongValidator _pathTooLongValidator;

    public FileInfoAdapter(FileInfo fileInfo, IPathTooLongValidator pathTooLongValidator) : base(fileInfo, pathTooLongValidator)
    {
        _pathTooLongValidator = pathTooLongValidator;
    }

    /// <summary>
    /// Throws FileNotFoundException if the file does not exist.
    /// </summary>
    public long Length => FileInfo.Length;

    /// <summary>
    /// The result wraps the new copy; this adapter still points at the source.
    /// </summary>
    public IFileInfo CopyTo(string destFileName, bool overwrite)
    {
        _pathTooLongValidator.ValidateFilePathLength(destFileName);
        return ToInterface(FileInfo.CopyTo(destFileName, overwrite))!;
    }

    /// <summary>
    /// Afterwards this adapter refers to the file at its new path.
    /// </summary>
    public void MoveTo(string path)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        FileInfo.MoveTo(path);
    }
}
