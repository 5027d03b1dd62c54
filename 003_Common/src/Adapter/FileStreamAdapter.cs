using System.IO;

namespace Common.Adapter;

// This class acts as an Adapter:
// FileStream has no interface, which we could extend
// to make it mockable.
public class FileStreamAdapter : StreamAdapter, IFileStream
{
    public FileStream Instance => (FileStream)base.Stream;

    public FileStreamAdapter(FileStream fileStream) : base(fileStream)
    {
    }

    public FileStreamAdapter(string path, FileMode mode, FileAccess access, FileShare share) : base(new FileStream(path, mode, access, share))
    {
    }

    /// <summary>
    /// With true, also forces the operating system's buffers to disk, not only the .NET buffers.
    /// </summary>
    public void Flush(bool flushToDisk)
    {
        Instance.Flush(flushToDisk);
    }

    public void SetPosition(long position)
    {
        Instance.Position = position;
    }

    /// <summary>
    /// Closes the underlying stream, so it cannot be used afterwards.
    /// </summary>
    public void Close()
    {
        Instance.Close();
    }
}
