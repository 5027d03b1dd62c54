/*
 * Wraps a started or found process: reading standard output lines asynchronously, waiting for or
 * forcing exit, and reading exit state, name and main module file.
 */
using System;
using System.Threading.Tasks;
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface IProcess : IDisposable
    {
        Task<string> ReadStandardOutputLineAsync();

        event EventHandler Exited;

        void WaitForExit();

        void WaitForExit(int milliseconds);

        void Kill();

        int ExitCode { get; }

        bool HasExited { get; }

        bool EnableRaisingEvents { get; set; }

        string ProcessName();

        string MainModuleFileName();
    }
}
