/*
 * Declares starting processes by file name, by arguments or by ProcessStartInfo, finding processes
 * by name, and getting the current one.
 */
using System.Diagnostics;

namespace Updater.Common.Adapter
{
  public interface IProcessFactory
  {
    IProcess Start(string fileName);
    IProcess Start(ProcessStartInfo startInfo);
    IProcess[] GetProcessesByName(string processName);
    IProcess Start(string fileName, string arguments);
    IProcess GetCurrentProcess();
  }
}
