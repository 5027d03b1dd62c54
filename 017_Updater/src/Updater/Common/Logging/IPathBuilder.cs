/*
 * Declares building an application's path under ProgramData from an app name.
 */
namespace Updater.Common.Logging
{
  public interface IPathBuilder
  {
    string ProgramDataAppPath(string appName);
  }
}
