using System;
using Updater.Common.Adapter;

namespace Updater.Common.Logging
{
  /// <summary>
  /// Builds per-app paths under the common application data folder.
  /// </summary>
  public class PathBuilder : IPathBuilder
  {
    private readonly IEnvironment _environment;

    public PathBuilder(IEnvironment environment)
    {
      _environment = environment;
    }

    /// <summary>
    /// Goes through IEnvironment so the path can be replaced in tests.
    /// </summary>
    public string ProgramDataAppPath(string appName)
    {
      // This value stays the same after version upgrades whereas Application Data is udated on migrations
      return System.IO.Path.Combine(_environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                             appName);
    }
  }
}
