/*
 * Opens fileName with the wrapped encoding, appending when append is true and overwriting
 * otherwise.
 */
using System.IO;

namespace Updater.Core.MaintenanceService.Adapter
{
  public class StreamWriterFactory : IStreamWriterFactory
  {
    public IStreamWriter New(string fileName, bool append, IUTF8Encoding encoding) => new StreamWriterAdapter(new StreamWriter(fileName, append, encoding.Instance));
  }
}
