/*
 * Declares a factory that returns version information for a given file name.
 */
namespace Updater.Common.Adapter
{
  public interface IFileVersionInfoFactory
  {
    IFileVersionInfo GetVersionInfo(string fileName);
  }
}
