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

    /// <summary>
    /// By the name Windows gives a process, its file's name without ".exe": off Windows a process
    /// started from "name.exe" is named so, with the extension.
    /// </summary>
    public IEnumerable<IProcess> GetProcessesByName(string processName) =>
        Process.GetProcessesByName(processName).Concat(OperatingSystem.IsWindows() ? [] : Process.GetProcessesByName(processName + ".exe"))
            .Select(p => (IProcess)new ProcessAdapter(p)).ToList();
}
