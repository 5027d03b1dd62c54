/*
 * Reads a file's version resource once, in the constructor, and exposes its FileVersion string,
 * which is null when the file has no version resource.
 */
using System.Diagnostics;

namespace Updater.Common.Adapter
{
  public class FileVersionInfoAdapter : IFileVersionInfo
  {
    private readonly FileVersionInfo _fileVersionInfo;

    public FileVersionInfoAdapter(string fileName)
    {
      _fileVersionInfo = FileVersionInfo.GetVersionInfo(fileName);
    }

    public string FileVersion
    {
      get { return _fileVersionInfo.FileVersion; }
    }
  }
}
