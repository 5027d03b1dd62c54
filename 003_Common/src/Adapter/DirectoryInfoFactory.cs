/*
 * Creates directory wrappers after checking the path length, and offers a variant that reports
 * failure instead of throwing.
 */
using System;
using System.IO;
using Common.Adapter.PathTooLongValidator;

namespace Common.Adapter;

// This class exists to enable mockability (i.e. can call NewDirectoryInfo instead of an actual DirectoryInfo constructor)
public class DirectoryInfoFactory : IDirectoryInfoFactory
{
    private readonly IPathTooLongValidator _pathTooLongValidator;

    public DirectoryInfoFactory(IPathTooLongValidator pathTooLongValidator)
    {
        _pathTooLongValidator = pathTooLongValidator;
    }

    public IDirectoryInfo NewDirectoryInfo(string path)
    {
        _pathTooLongValidator.ValidateDirPathLength(path);
        return new DirectoryInfoAdapter(new DirectoryInfo(path), _pathTooLongValidator);
    }

    /// <summary>
    /// Any exception, from the length check or from the DirectoryInfo constructor on a malformed
    /// path, yields false and a null result. The directory does not need to exist for the result to
    /// be true.
    /// </summary>
    public bool TryGetNewDirectoryInfo(string folderPath, out IDirectoryInfo? directoryInfo)
    {
        try
        {
            directoryInfo = NewDirectoryInfo(folderPath);
        }
        catch (Exception)
        {
            directoryInfo = null;
            return false;
        }
        return true;
    }
}
