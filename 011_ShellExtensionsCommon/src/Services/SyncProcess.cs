/*
 * Base for checking whether the sync application runs. IsRunning is true when any process carries
 * the name that a subclass passes in.
 */
using System.Diagnostics;
using System.Linq;

namespace ShellExtensions.Common.Services
{
    public abstract class SyncProcess : ISyncProcess
    {
        protected SyncProcess( string processName)
        {
            ProcessName = processName;
        }

        public virtual string ProcessName { get; }

        public bool IsRunning()
        {
            return Process.GetProcessesByName(ProcessName).Any();
        }
    }
}
