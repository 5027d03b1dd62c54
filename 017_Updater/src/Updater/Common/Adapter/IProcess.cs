/*
 * Declares a disposable process handle with exit state, timed waiting, killing and main module
 * path.
 */
using System;

namespace Updater.Common.Adapter
{
  public interface IProcess : IDisposable
  {
    int ExitCode { get; }
    bool HasExited { get; }

    void WaitForExit(int milliseconds);
    void Kill();
    string MainModuleFileName();
  }
}
