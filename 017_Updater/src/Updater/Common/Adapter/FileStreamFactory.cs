/*
 * Opens a file with the given mode and returns it wrapped. The caller owns the result and must
 * dispose it.
 */
using System.IO;

namespace Updater.Common.Adapter
{
  public class FileStreamFactory : IFileStreamFactory
  {
    public IFileStream New(string filePath, FileMode fileMode)
    {
      return new FileStreamAdapter(new FileStream(filePath, fileMode));
    }
  }
}
