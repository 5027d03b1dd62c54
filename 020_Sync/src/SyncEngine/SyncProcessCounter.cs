/*
 * Counts running processes with the current process's name, including the current one.
 */
using System.Diagnostics;

namespace Sync.SyncEngine;

internal class SyncProcessCounter
{
    public static int Count()
    {
        return Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length;
    }
}
