using Common.Adapter.PathTooLongValidator;

namespace Common.Adapter;

// This class exists to enable mockability (i.e. can call NewFileInfo instead of an actual FileInfo constructor)
public class FileInfoFactory : IFileInfoFactory
{
    private readonly IPathTooLongValidator _pathTooLongValidator;

    public FileInfoFactory(IPathTooLongValidator pathTooLongValidator)
    {
        _pathTooLongValidator = pathTooLongValidator;
    }

    /// <summary>
    /// Checks the length as a file path before wrapping; the file need not exist.
    /// </summary>
    public IFileInfo NewFileInfo(string path)
    {
        _pathTooLongValidator.ValidateFilePathLength(path);
        return new FileInfoAdapter(new FileInfo(path), _pathTooLongValidator);
    }
}
