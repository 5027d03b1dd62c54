/*
 * Creates a FileVersionInfoAdapter, so the file's version is read at the moment of this call.
 */
namespace Updater.Common.Adapter
{
  public class FileVersionInfoFactory : IFileVersionInfoFactory
  {
    public IFileVersionInfo GetVersionInfo(string fileName)
    {
      return new FileVersionInfoAdapter(fileName);
    }
  }
}
