/*
 * Forwards each IPath call to the static System.IO.Path method of the same name.
 */
using System.IO;

namespace Updater.Common.Adapter
{
  public class PathAdapter : IPath
  {
    /// <summary>
    /// A rooted segment discards every segment before it.
    /// </summary>
    public string Combine(params string[] paths) => Path.Combine(paths);
    public string GetDirectoryName(string path) => Path.GetDirectoryName(path);
    public string GetRandomFileName() => Path.GetRandomFileName();
    public string GetFileNameWithoutExtension(string path) => Path.GetFileNameWithoutExtension(path);
    public string GetExtension(string path) => Path.GetExtension(path);
  }
}
