/*
 * Declares adding a suffix to a path and returning the resulting path string.
 */
namespace Updater.Common.Services
{
  public interface IPathUtils
  {
    string AddSuffix(string path, string suffix);
  }
}
