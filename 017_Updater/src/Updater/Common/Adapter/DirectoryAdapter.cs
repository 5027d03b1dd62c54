/*
 * Forwards directory existence checks, creation and deletion to System.IO.Directory.
 */
using System.IO;

namespace Updater.Common.Adapter
{
  public class DirectoryAdapter : IDirectory
  {
    #region IDirectory Implementation

    public bool Exists(string path)
    {
      return Directory.Exists(path);
    }

    /// <summary>
    /// If the directory already exists, no error is raised and its info is returned.
    /// </summary>
    public DirectoryInfo CreateDirectory(string path)
    {
      return Directory.CreateDirectory(path);
    }

    /// <summary>
    /// With recursive false, Delete throws on a directory that is not empty.
    /// </summary>
    public void Delete(string path, bool recursive)
    {
      Directory.Delete(path, recursive);
    }

    #endregion
  }
}
