/*
 * Wraps one Process behind IProcess, and each member reads or acts on the wrapped process.
 */
using System.Diagnostics;

namespace Updater.Common.Adapter
{
  public class ProcessAdapter : IProcess
  {
    private readonly Process _process;

    public ProcessAdapter(Process process)
    {
      _process = process;
    }

    public int ExitCode => _process.ExitCode;
    public bool HasExited => _process.HasExited;
    public void WaitForExit(int milliseconds) => _process.WaitForExit(milliseconds);
    public void Kill() => _process.Kill();
    /// <summary>
    /// Reading MainModule can throw when the process's modules cannot be accessed.
    /// </summary>
    public string MainModuleFileName() => _process.MainModule.FileName;
    /// <summary>
    /// This releases the handle only, and the process keeps running.
    /// </summary>
    public void Dispose() => _process.Dispose();
  }
}
