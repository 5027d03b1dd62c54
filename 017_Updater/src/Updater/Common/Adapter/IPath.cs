/*
 * Declares path helpers for combining segments, taking directory, name or extension, and making
 * random file names.
 */
namespace Updater.Common.Adapter
{
  public interface IPath
  {
    string Combine(params string[] paths);
    string GetDirectoryName(string path);
    string GetRandomFileName();
    string GetFileNameWithoutExtension(string path);
    string GetExtension(string path);
  }
}
