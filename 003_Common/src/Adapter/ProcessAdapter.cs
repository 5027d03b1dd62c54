/*
 * Holds one Process and forwards every IProcess member to it; disposing the adapter disposes that
 * process.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Common.Adapter;

public class ProcessAdapter : IProcess
{
    private readonly Process _process;

    public ProcessAdapter(Process process)
    {
        _process = process;
    }

    /// <summary>
    /// Works only when the process was started with standard output redirected; yields null at end
    /// of stream.
    /// </summary>
    public Task<string> ReadStandardOutputLineAsync() => _process.StandardOutput.ReadLineAsync();

    public event EventHandler Exited
    {
        // Process raises Exited only while EnableRaisingEvents is true.
        add => _process.Exited += value;
        remove => _process.Exited -= value;
    }

    public void WaitForExit() => _process.WaitForExit();

    public void WaitForExit(int milliseconds) => _process.WaitForExit(milliseconds);

    public void Kill() => _process.Kill();

    public int ExitCode => _process.ExitCode;

    public bool HasExited => _process.HasExited;

    public bool EnableRaisingEvents
    {
        get => _process.EnableRaisingEvents;
        set => _process.EnableRaisingEvents = value;
    }

    public string ProcessName() => _process.ProcessName;

    /// <summary>
    /// Null when MainModule is null.
    /// </summary>
    public string MainModuleFileName() => _process.MainModule?.FileName;

    public void Dispose() => _process.Dispose();
}
