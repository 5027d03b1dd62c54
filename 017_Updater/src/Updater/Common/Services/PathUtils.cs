/*
 * Inserts a suffix between a file's name and its extension and keeps the folder.
 */
using Updater.Common.Adapter;

namespace Updater.Common.Services
{
  public class PathUtils : IPathUtils
  {
    private readonly IPath _path;

    public PathUtils(IPath path)
    {
      _path = path;
    }

    public string AddSuffix(string path, string suffix)
    {
      var directory = _path.GetDirectoryName(path);
      var fileNameWithoutExtension = _path.GetFileNameWithoutExtension(path);
      var fileExtension = _path.GetExtension(path);

      // Example: C:\dir\setup.exe with _old gives C:\dir\setup_old.exe. For a.tar.gz only .gz
      // counts as the extension, so the result is a.tar_old.gz, and a name with no extension
      // simply gets the suffix at its end.
      var fileNameWithSuffix = fileNameWithoutExtension + suffix + fileExtension;

      return _path.Combine(directory, fileNameWithSuffix);
    }
  }
}
