/*
 * Starts a process from a file name, from a file name with arguments, or from a ProcessStartInfo.
 * It also finds running processes by name and the current process, all as IProcess wrappers.
 */
using System.Diagnostics;

namespace Updater.Common.Adapter
{
    public interface IProcessFactory
    {
        IProcess Start(string fileName);
        IProcess Start(ProcessStartInfo startInfo);
        IProcess Start(string fileName, string arguments);
        IProcess[] GetProcessesByName(string processName);
        IProcess GetCurrentProcess();
    }
}
