using System.IO;

namespace Common.Adapter;

// This class exists to enable mockability (i.e. can call NewFileStream instead of an actual FileStream constructor)
public class FileStreamFactory : IFileStreamFactory
{
    /// <summary>
    /// The returned stream is open; the caller owns it and must dispose it.
    /// </summary>
    public IFileStream NewFileStream(string path, FileMode mode, FileAccess access, FileShare share)
    {
        return new FileStreamAdapter(new FileStream(path, mode, access, share));
    }
}
