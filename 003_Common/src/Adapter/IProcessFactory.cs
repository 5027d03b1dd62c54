/*
 * Produces IProcess wrappers by starting a process from ProcessStartInfo or by looking up existing
 * ones by id or name.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Common.Adapter
{
    public interface IProcessFactory
    {
        IProcess Start(ProcessStartInfo startInfo);
        IProcess GetProcessById(int processId);
        IEnumerable<IProcess> GetProcessesByName(string processName);
    }
}
