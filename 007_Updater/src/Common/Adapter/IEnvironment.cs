/*
 * Wraps access to the process environment: command line arguments, exiting with a code, and
 * special folder paths.
 */
using System;

namespace Updater.Common.Adapter
{
    public interface IEnvironment
    {
        string[] GetCommandLineArgs();
        void Exit(int exitCode);
        string GetFolderPath(Environment.SpecialFolder specialFolder);
    }
}
