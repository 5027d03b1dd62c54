/*
 * Wraps a StreamWriter for line-by-line writing, and Dispose flushes and closes the underlying
 * file.
 */
using System.IO;

namespace Updater.Core.MaintenanceService.Adapter
{
  public class StreamWriterAdapter : IStreamWriter
  {
    private readonly StreamWriter _streamWriter;

    public StreamWriterAdapter(StreamWriter streamWriter)
    {
      _streamWriter = streamWriter;
    }

    public void WriteLine(string line) => _streamWriter.WriteLine(line);
    public void Dispose() => _streamWriter.Dispose();
  }
}
