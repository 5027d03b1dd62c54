/*
 * Owns a FileStream behind IFileStream. Disposing the adapter disposes the wrapped stream, and
 * Instance gives serializers the raw stream.
 */
using System;
using System.IO;

namespace Updater.Common.Adapter
{
  public class FileStreamAdapter : IFileStream, IDisposable
  {
    public FileStream Instance { get; }
    public FileStreamAdapter(FileStream instance)
    {
      Instance = instance;
    }

    public void Dispose()
    {
      Instance.Dispose();
    }
  }
}
