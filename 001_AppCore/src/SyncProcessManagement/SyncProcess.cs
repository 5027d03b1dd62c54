/*
 * Wraps one hidden child sync process. Start launches it once, passing the account id, this
 * process's id and the communication port as arguments. Stop releases a named mutex called after
 * the account id, kills the process and clears the handle, so Start can launch a new one.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace App.Core.SyncProcessManagement;

internal sealed class SyncProcess : ISyncProcess
{
    private readonly SyncProcessStartInfo _syncProcessStartInfo;
    /// <summary>
    /// This is non-null while a process has been started and not yet stopped; Start and Stop use it
    /// as their guard.
    /// </summary>
    private Process _process;

    private Mutex _mutex;

    public SyncProcess(SyncProcessStartInfo syncProcessStartInfo)
    {
        _syncProcessStartInfo = syncProcessStartInfo;
    }

    public void Start()
    {
        if (_process != null)
        {
            return;
        }

        _process = CreateProcess(_syncProcessStartInfo);

        _process.Start();
    }

    public void Stop()
    {
        if (_process == null)
        {
            return;
        }

        // Mutex errors are swallowed so that the kill below still runs.
        try
        {
            var exists = Mutex.TryOpenExisting(_syncProcessStartInfo.AccountId, out _mutex);
            if (exists)
            {
                _mutex.ReleaseMutex();
                _mutex.Dispose();
            }
        }
        catch
        {
        }

        // Kill or dispose errors are ignored, and finally clears the field either way.
        try
        {
            _process.Kill();
            _process.Dispose();
        }
        catch
        {
        }
        finally
        {
            _process = null;
        }
    }

    private static Process CreateProcess(SyncProcessStartInfo syncProcessStartInfo)
    {
        var processStartInfo = CreateProcessStartInfo(syncProcessStartInfo);

        var process = new Process
        {
            StartInfo = processStartInfo
        };

        return process;
    }

    private static ProcessStartInfo CreateProcessStartInfo(SyncProcessStartInfo syncProcessStartInfo)
    {
        var processStartInfo = new ProcessStartInfo
        {
            FileName = syncProcessStartInfo.ExecutableName,
            Arguments = CreateArguments(syncProcessStartInfo),
            UseShellExecute = false,
            CreateNoWindow = true
        };

        return processStartInfo;
    }

    private static string CreateArguments(SyncProcessStartInfo syncProcessStartInfo)
    {
        var processId = Environment.ProcessId;
        // Example: account "X", parent id 4120 and port 5000 give "X 4120 5000". The values are
        // space-separated with no quoting.
        var args = $"{syncProcessStartInfo.AccountId} {processId} {syncProcessStartInfo.CommunicationPort}";
        return args;
    }
}
