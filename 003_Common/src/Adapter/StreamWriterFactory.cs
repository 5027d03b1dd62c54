/*
 * Creates text writers for files behind IStreamWriter; each adapter owns its StreamWriter and
 * releases the file on Close or Dispose.
 */
using System.IO;
using System.Threading.Tasks;

namespace Common.Adapter;

public class StreamWriterFactory : IStreamWriterFactory
{
    /// <summary>
    /// Overwrites an existing file.
    /// </summary>
    public IStreamWriter NewStreamWriter(string pathToFile) => new StreamWriterAdapter(new StreamWriter(pathToFile));
}

public class StreamWriterAdapter : IStreamWriter
{
    private readonly StreamWriter _streamWriter;

    public StreamWriterAdapter(StreamWriter streamWriter)
    {
        _streamWriter = streamWriter;
    }

    /// <summary>
    /// Text may stay buffered until Close or Dispose flushes it to the file.
    /// </summary>
    public Task WriteAsync(string text) => _streamWriter.WriteAsync(text);

    public void Close() => _streamWriter.Close();

    public void Dispose() => _streamWriter.Dispose();
}
