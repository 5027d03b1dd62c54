using Common.Adapter;

namespace App.Core.BackupAndRestore.StateMachine
{
    /// <summary>
    /// What the states record about runs, shared by all of them for the container's lifetime.
    /// </summary>
    public class StateMachineInfo
    {
        public IDateTime LastRestoreStart { get; set; }
    }
}
