/*
 * Wraps a process: exit state, a wait bounded by a number of milliseconds, killing, and its main
 * module file name. It is disposable.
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
