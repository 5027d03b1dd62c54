using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Common.Adapter;

public class ProcessFactory : IProcessFactory
{
    /// <summary>
    /// Null when no process was started, as with Process.Start.
    /// </summary>
    public IProcess Start(ProcessStartInfo startInfo)
    {
        var process = Process.Start(startInfo);
        return process == null ? null : new ProcessAdapter(process);
    }

    public IProcess GetProcessById(int processId) => new ProcessAdapter(Process.GetProcessById(processId));

    public IEnumerable<IProcess> GetProcessesByName(string processName) =>
        Process.GetProcessesByName(processName).Select(p => (IProcess)new ProcessAdapter(p)).ToList();
}
