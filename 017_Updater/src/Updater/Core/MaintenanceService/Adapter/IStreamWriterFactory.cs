/*
 * Declares opening a stream writer for a file, choosing append mode and a UTF-8 encoding.
 */
namespace Updater.Core.MaintenanceService.Adapter
{
  public interface IStreamWriterFactory
  {
    IStreamWriter New(string fileName, bool append, IUTF8Encoding encoding);
  }
}
