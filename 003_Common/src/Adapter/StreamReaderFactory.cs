/*
 * Opens files for reading as text behind IStreamReader; each adapter owns its StreamReader, and
 * Close or Dispose releases the file.
 */
using System.IO;
using System.Threading.Tasks;

namespace Common.Adapter;

public class StreamReaderFactory : IStreamReaderFactory
{
    /// <summary>
    /// The file is opened here, so a missing path throws at creation rather than on the first read.
    /// </summary>
    public IStreamReader NewStreamReader(string pathToFile) => new StreamReaderAdapter(new StreamReader(pathToFile));
}

public class StreamReaderAdapter : IStreamReader
{
    private readonly StreamReader _streamReader;

    public StreamReaderAdapter(StreamReader streamReader)
    {
        _streamReader = streamReader;
    }

    public Task<string> ReadToEndAsync() => _streamReader.ReadToEndAsync();

    public void Close() => _streamReader.Close();

    public void Dispose() => _streamReader.Dispose();
}
