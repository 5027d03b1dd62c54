/*
 * Forwards command-line, process-exit and special-folder lookups to System.Environment.
 */
using System;

namespace Updater.Common.Adapter
{
  public class EnvironmentAdapter : IEnvironment
  {
    public string[] GetCommandLineArgs()
    {
      return Environment.GetCommandLineArgs();
    }

    /// <summary>
    /// Ends the process, so code after a call to this never runs.
    /// </summary>
    public void Exit(int exitCode)
    {
      Environment.Exit(exitCode);
    }

    public string GetFolderPath(Environment.SpecialFolder specialFolder)
    {
      return Environment.GetFolderPath(specialFolder);
    }
  }
}
