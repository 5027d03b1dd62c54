/*
 * Starts or finds processes through System.Diagnostics.Process and returns each one as an IProcess
 * wrapper.
 */
using System.Diagnostics;
using System.Linq;

namespace Updater.Common.Adapter
{
  public class ProcessFactory : IProcessFactory
  {
    public IProcess Start(string fileName) => Wrap(Process.Start(fileName));
    public IProcess Start(ProcessStartInfo startInfo) => Wrap(Process.Start(startInfo));
    public IProcess Start(string fileName, string arguments) => Wrap(Process.Start(fileName, arguments));
    /// <summary>
    /// Each match is wrapped, and no match gives an empty array.
    /// </summary>
    public IProcess[] GetProcessesByName(string processName) => Process.GetProcessesByName(processName).Select(Wrap).ToArray();
    public IProcess GetCurrentProcess() => Wrap(Process.GetCurrentProcess());

    /// <summary>
    /// Process.Start can return null, and null is passed on instead of being wrapped.
    /// </summary>
    private static IProcess Wrap(Process process) => process == null ? null : new ProcessAdapter(process);
  }
}
